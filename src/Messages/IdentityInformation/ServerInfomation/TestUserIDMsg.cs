/*
 * Builds the request that checks a user ID, always sending the ID as a required parameter and the
 * password only as an optional tagged parameter when one was given.
 */
using BrariTro.CoreClasses;
using BrariTro.CoreClasses.ASN._1;

namespace BrariTro.Messages.IdentityInformation.ServerInfomation
{
    public class TestUserIDMsg : ElleBexIDMsg
    {
        private string userID;
        private string password;

        /// <summary>
        /// Chains with a null password, so addOptionalParameters leaves the password out.
        /// </summary>
        public TestUserIDMsg(string userID) : this(userID, null)
        {
        }

        public TestUserIDMsg(string userID, string password) : base((int)MessageType.TestUserIDMsg, 1)
        {
            this.userID = userID;
            this.password = password;
        }

        public override void addRequiredParameters(ASNSequenceOrSet msgBody)
        {
            base.addRequiredParameters(msgBody);

            msgBody.addComponent(new ASNUTF8String(userID));
        }

        public override void addOptionalParameters(ASNSequenceOrSet msgBody)
        {
            base.addOptionalParameters(msgBody);

            // add password only when its not null
            if (this.password != null)
            {
                // The password is wrapped in a tagged object carrying the passwordString_OPT field
                // number.
                msgBody.addComponent(new ASNTaggedObject(new ASNUTF8String(this.password), (int)ElleBexIDMessageField.passwordString_OPT, true));
            }
        }
    }
}

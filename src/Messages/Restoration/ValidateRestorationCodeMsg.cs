using BrariTro.CoreClasses;
using BrariTro.CoreClasses.ASN._1;

namespace BrariTro.Messages.Restoration
{


    /// <summary>
    /// Validates the given restoration code. This message is sent *WITHOUT* any
    /// authentication, because the ID will be registered again.
    /// </summary>
    public class ValidateRestorationCodeMsg : ElleBexIDMsg
    {
        private string userID;
        private string restorationCode;

        /// <summary>
        /// Derives from ElleBexIDMsg rather than AccountAccessMsg, so no key ID or device index
        /// goes into the body.
        /// </summary>
        public ValidateRestorationCodeMsg(string restorationCode, string userID) : base((int)ElleBexIDMsgTags.MSG_VALIDATE_RESTORATION_CODE, 1)
        {
            this.userID = userID;
            this.restorationCode = restorationCode;
        }

        public override void addRequiredParameters(ASNSequenceOrSet msgBody)
        {
            base.addRequiredParameters(msgBody);
            // The code goes before the user ID on the wire. Swapping these two lines changes what
            // the server reads.
            msgBody.addComponent(new ASNUTF8String(restorationCode));
            msgBody.addComponent(new ASNUTF8String(userID));
        }
    }
}

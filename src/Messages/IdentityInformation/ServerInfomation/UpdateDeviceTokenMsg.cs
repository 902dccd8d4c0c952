using BrariTro.CoreClasses;
using BrariTro.CoreClasses.ASN._1;
using GalroTo.Utilities.Mathematics;
using Microsoft.Win32;


namespace BrariTro.Messages.IdentityInformation.ServerInfomation
{
    /// <summary>
    /// Type 27 derives from ElleBexIDMsg, so it carries no user ID or key ID.
    /// </summary>
    public class UpdateDeviceTokenMsg : ElleBexIDMsg
    {
        /// <summary>
        /// device token
        /// </summary>
        private byte[] deviceToken;

        public UpdateDeviceTokenMsg(byte[] deviceToken) : base(27, 1)
        {
            this.deviceToken = deviceToken;
        }

        public override void addRequiredParameters(ASNSequenceOrSet msgBody)
        {
            base.addRequiredParameters(msgBody);
            // The order is token, device hash, then software type 4. The token has no null check
            // here.
            msgBody.addComponent(new ASNOctetString(deviceToken));
            msgBody.addComponent(new ASNOctetString(getDeviceIDSha256Hash()));
            //add software type
            int softwareType = 4;
            msgBody.addComponent(new ASNEnumerated(BigInteger.valueOf(softwareType)));
        }
    }
}

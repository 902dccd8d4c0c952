/*
 * Builds the server-information request, adding the current culture's two-letter ISO language code
 * after the base message's required parameters.
 */
using BrariTro.CoreClasses;
using BrariTro.CoreClasses.ASN._1;

namespace BrariTro.Messages.IdentityInformation.ServerInfomation
{
    public class GetServerInfoMsg : ElleBexIDMsg
    {
        private string localeLanguageCode;

        private GetServerInfoMsg(int theTypeID, int theVersion) : base(theTypeID, theVersion)
        {
        }

        public GetServerInfoMsg() : base((int)MessageType.GetServerInfoMsg, 1)
        {
            // Read once at construction, so a later culture change does not affect an existing
            // message.
            localeLanguageCode = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
        }

        public override void addRequiredParameters(ASNSequenceOrSet msgBody)
        {
            base.addRequiredParameters(msgBody);
            msgBody.addComponent(new ASNUTF8String(localeLanguageCode));
        }
    }
}

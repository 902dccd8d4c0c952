/*
 * Requests identity information and adds the two-letter ISO language code of the current culture
 * after the base parameters.
 */
using BrariTro.CoreClasses;
using BrariTro.CoreClasses.ASN._1;
using System.Globalization;

namespace BrariTro.Messages.IdentityInformation {

	public class GetIdentityInfoMsg : AccountAccessMsg {
		private string localeLanguageCode;

		public GetIdentityInfoMsg(string theUserID, int theKeyID) : base((int)ElleBexIDMsgTags.MSG_GET_IDENTITY_INFORMATION, 1, theUserID, theKeyID)
		{
			// Read once in the constructor, for example "de" for a German culture, so a later
			// culture change does not alter this message.
			this.localeLanguageCode = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
		}

		public override void addRequiredParameters(ASNSequenceOrSet msgBody)
		{
			base.addRequiredParameters(msgBody);
			msgBody.addComponent(new ASNUTF8String(localeLanguageCode));
		}
	}

}

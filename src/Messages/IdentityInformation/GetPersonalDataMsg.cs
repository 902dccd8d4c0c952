/*
 * Requests personal data under one tag and version, either with or without a device index; each
 * constructor passes its arguments straight to the matching base constructor.
 */
using BrariTro.CoreClasses;
using System;

namespace BrariTro.Messages.IdentityInformation { 
	
	public class GetPersonalDataMsg : AccountAccessMsg {

		public GetPersonalDataMsg(string theUserID, int theKeyID) : base((int)ElleBexIDMsgTags.MSG_GET_PERSONAL_DATA, 1, theUserID, theKeyID)
		{
		}

		public GetPersonalDataMsg(string theUserID, int theKeyID, UInt32 deviceIndex) :base((int)ElleBexIDMsgTags.MSG_GET_PERSONAL_DATA, 1, theUserID, theKeyID, deviceIndex) {
		}
	}

}

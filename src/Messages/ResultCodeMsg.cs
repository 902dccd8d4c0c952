/*
 * Reply message carrying a server result code. Decoding reads the version at index 0 through
 * ElleBexIDMsg and the result code at the next index. Optional tagged fields supply the server
 * message, its type and an email address. Two static helpers map a result code to an account
 * identity state and to a server availability state.
 */
using System;
using BrariTro.CoreClasses;
using BrariTro.CoreClasses.ASN._1;
using BrariTro.Model;


namespace BrariTro.Messages {

	public class ResultCodeMsg : ElleBexIDMsg {
		/// <summary>
		/// Wire integers are cast straight to this enum, so the numeric values must match the
		/// encoded ones. The members are not in numeric order, and a number not listed still casts
		/// to this type without error.
		/// </summary>
		public enum ResultCode {
			kResultOK = 0,
			kResultOtherError = -1,
			kResultUnsupportedMessageType = 1,
			kResultUnexpectedMessage = 2,
			kResultElleBexerAppVersionTooOld = 3,
			kResultAnonymousIdentity = 4,
			kResultCRAuthenticationFailed = 5,
			kResultInvalidDeviceID = 6,
			kResultInvalidKeyID = 7,
			kResultContinuousFailuresExceeded = 8, 
			kResultOverallFailuresExceeded = 9,
			kResultKeyChangeFailuresExceeded = 10,
			kResultDuplicateUserID = 20,
			kResultUserIDNotFound = 21, 
			kResultNoTicketPending = 22,
			kResultIDLocked = 23,
			kResultIDIrrecoverablyLocked = 24,
			kResultReady = 25,
			kResultSessionIDNotFound = 30,
			kResultSessionExpired = 31,
			kResultSessionSuspended = 32,
			kResultSessionCancelled = 33,
			kResultSessionNotValidForUser = 34,
			kResultSessionInvalid = 36,
			kResultSessionDenied = 37,
			kResultFrozenIDUnlocked = 38,
			kResultServerInMaintenanceMode = 100,
			kResultRequestDenied = 101,
			kResultIAPReceiptValidationFailed = 102,


			kResultRestorationValidation = 47,

			kResultRestorationCodeWrong = 103,

			kResultEMailAddressMissing = 104,

			kResultRestorationCodeTooOld = 105,

			kResultNoRestorationCodeSet = 106,

			kResultCannotDeleteCurrentDevice = 107,

			kResultCannotSendEmail = 108,

			kResultSigningIsDisabled = 200,
			kResultLdapPasswordWrong = 300,
			kResultLdapPasswordMissing = 301,
			kResultLdapPasswordGiven = 302,
			kResultLdapConnectionProblem = 303,
			kResultLdapWrongUsername = 304,
			kResultLdapPasswordNotAllowed = 305,
			kResultSessionMissingData = 35,
			kResultTolerationTimeActive = 39,
			kResultNoPushService = 109,
			kResultHTTP403 = 403,
			kResultHTTP404 = 404,
			kResultHTTP502 = 502
		}

		public enum ServerMessageType {
			kStandardServerMessageType = 0,
			kUpdateServerMessageType = 1,
		}
			
		/// <summary>
		/// Protected so subclasses can read the decoded code.
		/// </summary>
		protected ResultCode resultCode;
		string serverMessage;
		ServerMessageType serverMessageType;
		string emailAddress;


		/// <summary>
		/// Outer tags for the optional fields handled below. Tag numbers are per message type;
		/// CreateAccountMsg uses 10001 for the device token.
		/// </summary>
		public const int kASNTagServerMessage = 10001;
		public const int kASNTagServerMessageType = 10002;


		public String getEmailAddress() {
			return emailAddress;
		}

		public String getServerMessage () {
			return serverMessage;
		}

		public ServerMessageType getServerMessageType () {
			return serverMessageType;
		}

		public ResultCode getResultCode () {
			return resultCode;
		}

		/// <summary>
		/// Several codes can map to one state. For example, kResultIDLocked and
		/// kResultOverallFailuresExceeded both give StateTemporarilyLocked, and any code not
		/// listed, including session errors, gives StateValid.
		/// </summary>
		public static MobileAuthAccount.ElleBexIDState identityStateForResultCode (ResultCode rc) {
			switch (rc) {
			case ResultCode.kResultUserIDNotFound:
				return MobileAuthAccount.ElleBexIDState.StateIDDoesntExist;
			case ResultCode.kResultInvalidKeyID:
				return MobileAuthAccount.ElleBexIDState.StateInvalidKeyID;
			case ResultCode.kResultContinuousFailuresExceeded:
			case ResultCode.kResultOverallFailuresExceeded:
			case ResultCode.kResultIDLocked:
				return MobileAuthAccount.ElleBexIDState.StateTemporarilyLocked;
			case ResultCode.kResultKeyChangeFailuresExceeded:
			case ResultCode.kResultIDIrrecoverablyLocked:
				return MobileAuthAccount.ElleBexIDState.StateIrrevocablyLocked;
			default:
				return MobileAuthAccount.ElleBexIDState.StateValid;
			}
		}

		/// <summary>
		/// Only these two codes change the server state; every other code reports the server as
		/// available.
		/// </summary>
		public static IdentityServer.IdentityServerState identityServerStateForResultCode (ResultCode rc) {
			switch (rc) {
			case ResultCode.kResultElleBexerAppVersionTooOld:
				return IdentityServer.IdentityServerState.ServerRequiresNewerApp;
			case ResultCode.kResultServerInMaintenanceMode:
				return IdentityServer.IdentityServerState.ServerIsInMaintenance;
			default:
				return IdentityServer.IdentityServerState.ServerStateAvailable;
			}
		}

		/// <summary>
		/// Builds a type-0, version-1 message holding the given code.
		/// </summary>
		public ResultCodeMsg(ResultCode theResultCode) : base (0, 1) {
			resultCode = theResultCode;
		}

		/// <summary>
		/// The code stays kResultOK until getRequiredParameters overwrites it.
		/// </summary>
		public ResultCodeMsg(int theTypeID, int theVersion) : base (theTypeID, theVersion) {
			resultCode = ResultCode.kResultOK;
		}
			
		public override int getRequiredParameters (ASNSequenceOrSet msgBody)
		{
			// The base returns 1 after reading the version, so the result code is read at index 1
			// and the method returns 2 to subclasses.
			int i = base.getRequiredParameters (msgBody);

			ASNObject requiredParameter = msgBody.getComponentAt (i++);
			if (requiredParameter is ASNInteger) {
				resultCode = (ResultCode)(((ASNInteger)requiredParameter).getValue ().intValue ());
			} else {
				Log.write ("ResultCodeMsg : getRequiredParameters: The parameter resultCode is not an ASNInteger");
			}

			return i;
		}

		public override void handleOptionalParameter(ASNTaggedObject taggedParameter)
		{
			try {
				// Dispatches on the outer tag. Tag 120 carries the email address, and unknown tags
				// go on to the base class. If the base throws a FormatException, it is logged and
				// the field keeps its previous value.
				int tempTag = taggedParameter.getOuterTag ();
				if (tempTag == kASNTagServerMessage) {
					ASNUTF8String v = (ASNUTF8String)taggedParameter.getImplicitUnderlyingObject (ASN1.UTF8_STRING);
					serverMessage = v.toString();
				}
				else if (tempTag == kASNTagServerMessageType) {
					ASNEnumerated v = (ASNEnumerated)taggedParameter.getImplicitUnderlyingObject (ASN1.ENUMERATED);
					serverMessageType = (ServerMessageType)v.getValue ().intValue ();
				} else if (tempTag == 120) {
						ASNUTF8String v = (ASNUTF8String)taggedParameter.getImplicitUnderlyingObject (ASN1.UTF8_STRING);
						emailAddress = v.toString();
				} else {
					base.handleOptionalParameter (taggedParameter);
				}
			}
			catch (FormatException) {
				Log.write("ResultCodeMsg : handleOptionalParameter: ParseException");
			}
		}

		public override void addRequiredParameters (ASNSequenceOrSet msgBody)
		{
			base.addRequiredParameters (msgBody);
			// Writes the enum's numeric value after the base's version; for example,
			// kResultSessionDenied goes out as 37.
			msgBody.addComponent (new ASNInteger (GalroTo.Utilities.Mathematics.BigInteger.valueOf ((int)resultCode)));
		}
	}
}

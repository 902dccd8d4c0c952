/*
 * Builds the account-creation request (message type 11, version 1). The two constructors differ
 * only in whether a password is stored. Both take contact data, keys, restoration values and
 * device name and type, and fill the OS text themselves. The device token, creating app, email and
 * restoration flag are set through setters, which must be called before encoding for those fields
 * to be sent. Required fields follow the base's in a fixed order, while optional fields are added
 * only when set, each under its own tag.
 */
using System;

using GalroTo.Utilities.Mathematics;

using BrariTro.CoreClasses;
using BrariTro.CoreClasses.ASN._1;
using BrariTro.Model;

using Microsoft.Win32;


namespace BrariTro.Messages {

	public class CreateAccountMsg : AccountAccessMsg {

		private PersonalUserData contactData;
		private byte[] publicKey;
		private byte[] signedPublicKey;

		/// <summary>
		/// Set only through setDeviceToken; while null, tag 10001 is left out.
		/// </summary>
		private byte[] deviceToken;

		private string restorationTransactionId;
		private string ephRestoreCode;
		private string deviceName;
		private int deviceType;

		private string userPassword;

		private bool savedInTee;
		private string deviceModel;
		private string osVersion;

		private String createdByApp;
		private String emailAddress;

		/// <summary>
		/// Nullable so that "not set" (omitted) differs from an explicit false, which is still sent
		/// under tag 121.
		/// </summary>
		private bool? activateRestoration;

		// default constructor for user creation with valid password
		public CreateAccountMsg(string theUserID, string theUserPassword, int theKeyID,
			PersonalUserData theUserData, byte[] thePublicKey, byte[] theSignedPublicKey,
			string restorationTransactionId, string ephRestoreCode,
			string deviceName, int deviceType) : base (11, 1, theUserID, theKeyID) {
			userPassword = theUserPassword;
			contactData = theUserData;
			publicKey = thePublicKey;
			signedPublicKey = theSignedPublicKey;
			this.restorationTransactionId = restorationTransactionId;
			this.ephRestoreCode = ephRestoreCode;

			this.deviceName = deviceName;
			this.deviceType = deviceType;

			savedInTee = false;
			deviceModel = getDeviceModel();
			osVersion = getOsVersion();
		}

		String getDeviceModel() {
			return null;
		}

		String getOsVersion() {
			// Same format as in AuthenticateSessionMsg: "ProductName ReleaseId (VersionString)",
			// with "" for a value missing from the key.
			string productName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName", "").ToString();
			string releaseId = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ReleaseId", "").ToString();
			string version = System.Environment.OSVersion.VersionString;
			return productName + " " + releaseId + " (" + version + ")";
		}

		// constructor for user creation with password empty and restoration
		public CreateAccountMsg(string theUserID, int theKeyID,
			PersonalUserData theUserData, byte[] thePublicKey, byte[] theSignedPublicKey,
			string restorationTransactionId, string ephRestoreCode,
			string deviceName, int deviceType) : base (11, 1, theUserID, theKeyID) {
			// A null password makes addOptionalParameters skip tag 10026.
			userPassword = null;
			contactData = theUserData;
			publicKey = thePublicKey;
			signedPublicKey = theSignedPublicKey;
			this.restorationTransactionId = restorationTransactionId;
			this.ephRestoreCode = ephRestoreCode;
			this.deviceName = deviceName;
			this.deviceType = deviceType;

			savedInTee = false;

			deviceModel = getDeviceModel();
			osVersion = getOsVersion();
		}

		/// <summary>
		/// These components carry no tags, so they are identified only by position. Reordering them
		/// changes what each slot means to the reader.
		/// </summary>
		public override void addRequiredParameters (ASNSequenceOrSet msgBody)
		{
			// Important! Call the parent class function first!
			base.addRequiredParameters (msgBody);

			//deviceType
			msgBody.addComponent(new ASNEnumerated( BigInteger.valueOf(deviceType)));

			//contactData
			msgBody.addComponent(contactData.getASNSequence());

			//publicKey
			msgBody.addComponent(new ASNOctetString(publicKey));

			//signedPublicKey
			msgBody.addComponent(new ASNOctetString(signedPublicKey));

			//deviceIDHash
			msgBody.addComponent(new ASNOctetString(getDeviceIDSha256Hash()));
		}
			
		/// <summary>
		/// Each optional value is wrapped in an explicit tagged object with its own tag number. A
		/// null reference, or a false savedInTee, adds nothing.
		/// </summary>
		public override void addOptionalParameters (ASNSequenceOrSet msgBody)
		{
			// Important! Call the parent class function first!
			base.addOptionalParameters (msgBody);

			if (deviceToken != null) {
				ASNOctetString octetString = new ASNOctetString (deviceToken);
				msgBody.addComponent (new ASNTaggedObject (octetString, 10001, true));
			}
				
			if (ephRestoreCode != null) {
				ASNUTF8String stringObject = new ASNUTF8String(ephRestoreCode);
				msgBody.addComponent(new ASNTaggedObject(stringObject, 10022, true));
			}

			if (restorationTransactionId != null) {
				ASNUTF8String stringObject = new ASNUTF8String(restorationTransactionId);
				msgBody.addComponent(new ASNTaggedObject(stringObject, 10023, true));
			}

			if (deviceName != null) {
				ASNUTF8String stringObject = new ASNUTF8String(deviceName);
				msgBody.addComponent(new ASNTaggedObject(stringObject, 10025, true));
			}

			if (userPassword != null) {
				ASNUTF8String stringObject = new ASNUTF8String(userPassword);
				msgBody.addComponent(new ASNTaggedObject(stringObject, 10026, true));
			}

			// Only true is sent; false is left out entirely.
			if (savedInTee) {
				ASNBoolean boolObject = new ASNBoolean(savedInTee);
				msgBody.addComponent(new ASNTaggedObject(boolObject, 106, true));
			}

			if (deviceModel != null) {
				ASNUTF8String stringObject = new ASNUTF8String(deviceModel);
				msgBody.addComponent(new ASNTaggedObject(stringObject,107,true));
			}

			if (osVersion != null) {
				ASNUTF8String stringObject = new ASNUTF8String(osVersion);
				msgBody.addComponent(new ASNTaggedObject(stringObject,108,true));
			}

			if (createdByApp != null) {
				ASNUTF8String stringObject = new ASNUTF8String(createdByApp);
				msgBody.addComponent(new ASNTaggedObject(stringObject,111,true));
			}

			if (emailAddress != null) {
				ASNUTF8String stringObject = new ASNUTF8String(emailAddress);
				msgBody.addComponent(new ASNTaggedObject(stringObject,120,true));
			}

			if (activateRestoration != null) {
				// The field was checked for null just above, so the cast unwraps the value.
				ASNBoolean boolObject = new ASNBoolean((bool)activateRestoration);
				msgBody.addComponent(new ASNTaggedObject(boolObject,121,true));
			}
		}

		public void setDeviceToken (byte[] theDeviceToken) {
			deviceToken = theDeviceToken;
		}

		public void setCreatedByApp(String s) {
			createdByApp = s;
		}

		public void setEmailAddress(String s) {
			emailAddress = s;
		}

		public void setActivateRestore(bool? s) {
			activateRestoration = s;
		}

	}
}

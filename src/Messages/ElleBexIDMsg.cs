/*
 * Base message that carries a protocol version number as its only required field, plus app
 * metadata (OS version, build number, OS type, language) as optional tagged fields. Encoding
 * writes the version. Decoding reads component 0 back into versionNumber and returns the next
 * index, so subclasses continue reading from there. It also offers a SHA-256 hash of the device
 * ID, computed on first use and cached in a static field shared by every instance.
 */
using System;
using BrariTro.Model;
using BrariTro.CoreClasses;
using BrariTro.CoreClasses.ASN._1;
using BrariTro.CoreClasses.SecPKIServer;
using BrariTro.CoreClasses.Cryptography.CryptoLib;

namespace BrariTro.Messages {

	public class ElleBexIDMsg : MobileDeviceMessage {

		// current version number (1.0)
		public static int kElleBexerIDVersion1_0 = 0x00010000;
		private int versionNumber;

		private int appOsVersion = 0;
		private int appBuildNumber = 0;
		private String appLanguage = null;
		private int appOsType = 0;
		/// <summary>
		/// Static cache: the first call to getDeviceIDSha256Hash fills it, and every later call
		/// returns the same array.
		/// </summary>
		private static byte[] deviceIDhash = null;

		public void  setAppOsVersion(int osVersion) {
			appOsVersion = osVersion;
		}

		public void  setAppBuildNumber(int buildNumber) {
			appBuildNumber = buildNumber;
		}

		public void  setAppOsLanguage(String lang) {
			appLanguage = lang;
		}

		public void  setAppOsType(int osType) {
			appOsType = osType;
		}

		// constructor initializes the versionNumber field
		public ElleBexIDMsg(int theTypeID, int theVersion) : base(theTypeID,theVersion) {
			versionNumber = kElleBexerIDVersion1_0;
		}

		/// <summary>
		/// Hashes the UTF-8 bytes of the string from MobileAuthData.generateDeviceID.
		/// </summary>
		public static byte[] getDeviceIDSha256Hash() {
			if (deviceIDhash == null) {
				byte[] deviceID = System.Text.Encoding.UTF8.GetBytes(MobileAuthData.getInstance().generateDeviceID());

				SecSHA256 hasher = new SecSHA256();
				hasher.update(deviceID);
				deviceIDhash = hasher.digest();
			}
			return deviceIDhash;
		}


		/// <summary>
		/// Reads component 0. If it is not an ASNInteger, the method logs and keeps the current
		/// versionNumber, but still returns 1, so the caller goes on reading at index 1.
		/// </summary>
		public override int getRequiredParameters(ASNSequenceOrSet msgBody)
		{
			int i = 0;
			ASNObject requiredParameter = msgBody.getComponentAt(i++);
			if (requiredParameter is ASNInteger) {
				versionNumber = (((ASNInteger)requiredParameter).getValue().intValue());
			} else {
				Log.write("ElleBexIDMsg : getRequiredParameters: The parameter versionNumber is not an ASNInteger");
			}
			return i;
		}

		public override void addRequiredParameters(ASNSequenceOrSet msgBody)
		{
			msgBody.addComponent(new ASNInteger(GalroTo.Utilities.Mathematics.BigInteger.valueOf(versionNumber)));
		}

		public override void addOptionalParameters(ASNSequenceOrSet msgBody)
		{
			// Important! Call the parent class function first!
			base.addOptionalParameters(msgBody);

			// Values of zero or below count as unset and are omitted. For example, the default
			// appBuildNumber of 0 adds no tag 115.
			if (appOsVersion > 0) {
				ASNInteger intObject = new ASNInteger(GalroTo.Utilities.Mathematics.BigInteger.valueOf(appOsVersion));
				msgBody.addComponent(new ASNTaggedObject(intObject, 116, true));
			}

			if (appBuildNumber > 0) {
				ASNInteger intObject = new ASNInteger(GalroTo.Utilities.Mathematics.BigInteger.valueOf(appBuildNumber));
				msgBody.addComponent(new ASNTaggedObject(intObject, 115, true));
			}

			if (appOsType > 0) {
				ASNInteger intObject = new ASNInteger (GalroTo.Utilities.Mathematics.BigInteger.valueOf (appOsType));
				msgBody.addComponent (new ASNTaggedObject (intObject, 118, true));
			}

			if (appLanguage != null) {
				ASNUTF8String stringObject = new ASNUTF8String(appLanguage);
				msgBody.addComponent(new ASNTaggedObject(stringObject, 117, true));
			}
		}
	}
}

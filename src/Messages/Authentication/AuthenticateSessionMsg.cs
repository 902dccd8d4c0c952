/*
 * Builds an authenticate-session request: the constructor hands message type 30, version 1, user,
 * key and device to AccountAccessMsg, then stores the session ID and an OS description built once
 * from the registry and Environment. Encoding writes the base's fields first, then the session ID
 * as a required integer, and adds the OS text as optional tag 108 after the base's optional
 * fields.
 */
using System;
using GalroTo.Utilities.Mathematics;

using BrariTro.CoreClasses;
using BrariTro.CoreClasses.ASN._1;

using Microsoft.Win32;

namespace BrariTro.Messages.Authentication {
	public class AuthenticateSessionMsg : AccountAccessMsg {
		long sessionId;
		string osVersion;

		public AuthenticateSessionMsg(string theUserID, int theKeyID, uint theDeviceIndex, long theSessionID)
			: base(30, 1, theUserID, theKeyID, theDeviceIndex) {
			osVersion = getOsVersion();
			sessionId = theSessionID;
		}

		String getOsVersion()
		{
			// Joins ProductName, ReleaseId and Environment.OSVersion as "ProductName ReleaseId
			// (VersionString)"; a value absent from the key falls back to the "" default given
			// here.
			string productName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName", "").ToString();
			string releaseId = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ReleaseId", "").ToString();
			string version = System.Environment.OSVersion.VersionString;
			return productName + " " + releaseId + " (" + version + ")";
		}

		public override void addRequiredParameters(ASNSequenceOrSet msgBody)
		{
			// Important! Call the parent class function first!
			base.addRequiredParameters(msgBody);

			// The long is passed to BigInteger as decimal text.
			msgBody.addComponent(new ASNInteger(new BigInteger("" + sessionId)));
		}
		public override void addOptionalParameters(ASNSequenceOrSet msgBody)
		{
			// Important! Call the parent class function first!
			base.addOptionalParameters(msgBody);

			if (osVersion != null)
			{
				ASNUTF8String stringObject = new ASNUTF8String(osVersion);
				msgBody.addComponent(new ASNTaggedObject(stringObject,108, true));
			}
		}
	}
}

using BrariTro.CoreClasses;
using BrariTro.CoreClasses.ASN._1;
using GalroTo.Utilities.Mathematics;
using System;
using Microsoft.Win32;

namespace BrariTro.Messages.IdentityInformation
{
    /// <summary>
    /// Request type 22, version 1. The new key, its signature and the device hash are required
    /// fields. The push token and OS version go in as tagged optional fields.
    /// </summary>
    public class SaveNewPublicKeyMsg : AccountAccessMsg
    {
        private byte[] publicKey;

        private byte[] signedPublicKey;

        private int newKeyID;

        private byte[] deviceToken;

        /// <summary>
        /// ASN tag for the device token.
        /// </summary>
        public const int kASNTagDeviceToken = 10001;

        private string osVersion;

        //Begin Constructors ///////////////////////////////////////////////

        public SaveNewPublicKeyMsg(string theUserID, int theKeyID, byte[] thePublicKey, byte[] theSignedPublicKey,  int theNewKeyID, uint deviceIndex): base(22, 1, theUserID, theKeyID, deviceIndex)
        {
            publicKey = thePublicKey;
            signedPublicKey = theSignedPublicKey;
            newKeyID = theNewKeyID;

            // Read once here, so the message carries the OS details as of construction.
            osVersion = getOsVersion();
        }

        //End Constructors /////////////////////////////////////////////////
        //Begin Methods ////////////////////////////////////////////////////

        //NOTE: This method allow subclasses to build messages tht consist of bytes
        public override void addRequiredParameters(ASNSequenceOrSet msgBody)
        {
            // Base fields come first and the components are appended in order, so reordering these
            // calls changes the encoded message.
            base.addRequiredParameters(msgBody);

            //Add the public key
            msgBody.addComponent(new ASNOctetString(publicKey));

            //Add the signed public key
            msgBody.addComponent(new ASNOctetString(signedPublicKey));

            //Add the new key id
            msgBody.addComponent(new ASNInteger(BigInteger.valueOf(newKeyID)));

            msgBody.addComponent(new ASNOctetString(getDeviceIDSha256Hash()));
        }

        //NOTE: This method allow subclasses to build messages tht consist of bytes
        public override void addOptionalParameters(ASNSequenceOrSet msgBody)
        {
            base.addOptionalParameters(msgBody);
            // The token is sent only if setDeviceToken was called with a non-null value before the
            // body is built.
            if (deviceToken != null)
            {
                //wrap device token
                ASNOctetString deviceTokenOctets = new ASNOctetString(deviceToken);
                msgBody.addComponent(new ASNTaggedObject(deviceTokenOctets, kASNTagDeviceToken, true));
            }
            //add os version
            if (osVersion != null)
            {
                ASNUTF8String osVersionUTF8String = new ASNUTF8String(osVersion);
                // Tag 108 marks the OS version, just as kASNTagDeviceToken marks the token.
                msgBody.addComponent(new ASNTaggedObject(osVersionUTF8String, 108, true));
            }
        }      

        //End Methods //////////////////////////////////////////////////////

        //Begin Getter and Setter Methods //////////////////////////////////
        public void setDeviceToken(byte[] theDeviceToken)
        {
            deviceToken = theDeviceToken;
        }

        private string getOsVersion()
        {
            //get os version
            string productName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName", "").ToString();
            string releaseID = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ReleaseId", "").ToString();
            string versionString = Environment.OSVersion.VersionString;
            // Missing registry values fall back to "", which leaves stray spaces. With product
            // "A", release "B" and version string "C", this gives "A B (C)".
            return productName + " " + releaseID + " (" + versionString + ")";
        }

        //End Getter and Setter Methods ////////////////////////////////////
    }
}

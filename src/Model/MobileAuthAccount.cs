/*
 * Represents one mobile authentication account: its user and device identifiers, passcode and key
 * settings, lifecycle state and the identity server it belongs to. Accounts are kept as string
 * dictionaries; saveToDictionary writes the Key entries and the dictionary constructor parses them
 * back. The server itself is stored only as an address and port. getServer resolves it lazily
 * through the MobileAuthData singleton, and the host, port and address-string accessors call it
 * first. The RSA private key lives outside the dictionary in InternalStorage, under a name built
 * from accountID. keyEncryptionFormat records which password-based derivation protected it and so
 * decides how decryptPrivateKey reads it back.
 */
using BrariTro.CoreClasses.Cryptography;
using BrariTro.CoreClasses.Cryptography.CryptoLib;
using BrariTro.Resources;
using BrariTro.Storage;
using System;
using System.Collections.Generic;
using System.Net;

namespace BrariTro.Model
{
    public class MobileAuthAccount : ICloneable
    {
        public static string KeyAccountID = "accountID";
        public static string KeyEnabled = "enabled";
        /// <summary>
        /// These two key strings have the same text as IdentityServer's host and port keys.
        /// </summary>
        public static string KeyHostAddress = "hostaddress";
        public static string KeyPortNumber = "portnumber";
        public static string KeyUserID = "userID";
        public static string KeyAccountDescription = "accountDescription";
        public static string KeyNumericPasscodeLength = "numericPasscodeLength";
        public static string KeyKeyLength = "keyLength";
        public static string KeyKeyID = "keyID";
        public static string KeyKeyEncryptionFormat = "keyKeyEncryptionFormat";
        public static string KeyDeviceID = "deviceID";
        public static string KeyIdentityState = "identityState";
        public static string KeyAuthenticationCount = "authenticationCount";
        public static string KeyArchiveVersionNumber = "versionnumber";
        public static string KeyDeviceIndex = "deviceindex";
        public static string KeyDeviceName = "devicename";

        /// <summary>
        /// A new account starts at UnknownEncryptionFormat (0), which decryptPrivateKey turns down
        /// by returning null, until savePrivateKey or setKeyEncryptionFormat sets a real format.
        /// </summary>
        public enum KeyEncryptionFormat
        {
            UnknownEncryptionFormat = 0,
            AES256PBKDF1EncryptionFormat = 1,
            AES256PBKDF2EncryptionFormat = 2
        }

        /// <summary>
        /// isInoperative and needsKeypairExchange each sort these states into groups; see those
        /// methods.
        /// </summary>
        public enum ElleBexIDState
        {
            StateValid = 0,
            StateMissingKey = 1,
            StateOtherDeviceUUID = 2,
            StateInactive = 3,
            StateTemporarilyLocked = 4,
            StateIrrevocablyLocked = 5,
            StateInvalidKeyID = 6,
            StateIDDoesntExist = 7
        }

        /// <summary>
        /// Written under KeyArchiveVersionNumber and restored by the dictionary constructor.
        /// </summary>
        private int archiveVersionNumber = 1;

        private int accountID;

        private bool enabled;

        public string userID { get; set; }

        public string accountDescription { get; set; }

        /// <summary>
        /// A value above zero marks a numeric passcode of that many digits; zero or less marks a
        /// non-numeric passcode (see isPasscodeNumeric).
        /// </summary>
        private int numericPasscodeLength;

        /// <summary>
        /// Filled only by the dictionary constructor; together with serverPort it is the lookup key
        /// getServer uses while server is still null.
        /// </summary>
        private string serverAddress;

        private int serverPort;

        /// <summary>
        /// Once set, either directly or by a lookup, serverAddress and serverPort are not consulted
        /// again, and saveToDictionary writes host and port from this object instead.
        /// </summary>
        public IdentityServer server { get; set; }

        private int keyLength;

        private int keyID;

        private KeyEncryptionFormat keyEncryptionFormat;

        private string deviceID;

        private ElleBexIDState state;

        /// <summary>
        /// Saved and restored under KeyAuthenticationCount.
        /// </summary>
        private int receivedTicketsCount;

        /// <summary>
        /// DeviceName is set to the hostname on object creation
        /// </summary>
        private String deviceName;

        /// <summary>
        /// DeviceIndex is initially set to 0.
        /// </summary>
        private uint deviceIndex;

        /// <summary>
        /// Rebuilds an account written by saveToDictionary. Every numeric, boolean and enum key
        /// must be present: a missing key leaves dictValue null, and the Parse call then throws.
        /// userID, accountDescription, deviceID and the host address may be absent and then stay
        /// null; so may the port, which then stays 0. Enum values are read by name, as ToString wrote them; Enum.Parse also accepts the
        /// numeric form.
        /// </summary>
        public MobileAuthAccount(Dictionary<string, string> dict)
        {
            string dictValue;

            dict.TryGetValue(KeyArchiveVersionNumber, out dictValue);
            this.archiveVersionNumber = Int32.Parse(dictValue);

            dict.TryGetValue(KeyAccountID, out dictValue);
            this.accountID = Int32.Parse(dictValue);

            dict.TryGetValue(KeyEnabled, out dictValue);
            this.enabled = bool.Parse(dictValue);

            dict.TryGetValue(KeyUserID, out dictValue);
            this.userID = dictValue;

            dict.TryGetValue(KeyAccountDescription, out dictValue);
            this.accountDescription = dictValue;

            dict.TryGetValue(KeyNumericPasscodeLength, out dictValue);
            this.numericPasscodeLength = Int32.Parse(dictValue);

            dict.TryGetValue(KeyKeyLength, out dictValue);
            this.keyLength = Int32.Parse(dictValue);

            dict.TryGetValue(KeyKeyID, out dictValue);
            this.keyID = Int32.Parse(dictValue);

            dict.TryGetValue(KeyKeyEncryptionFormat, out dictValue);
            // Enum.Parse is case-sensitive and throws ArgumentException on an unknown name. A
            // numeric string outside the defined members parses without error: "9" for the state
            // below yields an undefined ElleBexIDState 9, which isInoperative's default branch
            // reports as false.
            this.keyEncryptionFormat = (KeyEncryptionFormat)Enum.Parse(typeof(KeyEncryptionFormat), dictValue);

            dict.TryGetValue(KeyDeviceID, out dictValue);
            this.deviceID = dictValue;

            dict.TryGetValue(KeyIdentityState, out dictValue);
            this.state = (ElleBexIDState)Enum.Parse(typeof(ElleBexIDState), dictValue);

            dict.TryGetValue(KeyAuthenticationCount, out dictValue);
            this.receivedTicketsCount = Int32.Parse(dictValue);

            dict.TryGetValue(KeyHostAddress, out dictValue);
            this.serverAddress = dictValue;

            dict.TryGetValue(KeyPortNumber, out dictValue);
            Int32.TryParse(dictValue, out this.serverPort);

            dict.TryGetValue(KeyDeviceIndex, out dictValue);
            // uint.Parse rejects a negative value such as "-1" with OverflowException, so the
            // whole load fails.
            this.deviceIndex = uint.Parse(dictValue);

        }

        /// <summary>
        /// The only setup is recording the local host name as the device name.
        /// </summary>
        public MobileAuthAccount()
        {
            this.assignDeviceName();
        }

        /// <summary>
        /// Dictionary.Add throws if any of these keys already exists, so pass a dictionary that
        /// does not hold them yet. Keys for a null userID, description, deviceID or host address
        /// are skipped.
        /// </summary>
        public void saveToDictionary(Dictionary<string, string> dict)
        {
            dict.Add(KeyArchiveVersionNumber, this.archiveVersionNumber.ToString());
            dict.Add(KeyAccountID, this.accountID.ToString());
            dict.Add(KeyEnabled, this.enabled.ToString());
            if (this.userID != null)
            {
                dict.Add(KeyUserID, this.userID);
            }
            if (this.accountDescription != null)
            {
                dict.Add(KeyAccountDescription, this.accountDescription);
            }
            dict.Add(KeyNumericPasscodeLength, this.numericPasscodeLength.ToString());

            dict.Add(KeyKeyLength, this.keyLength.ToString());
            dict.Add(KeyKeyID, this.keyID.ToString());
            dict.Add(KeyKeyEncryptionFormat, this.keyEncryptionFormat.ToString());
            if (this.deviceID != null)
            {
                dict.Add(KeyDeviceID, this.deviceID);
            }
            dict.Add(KeyIdentityState, this.state.ToString());
            dict.Add(KeyAuthenticationCount, this.receivedTicketsCount.ToString());

            // Resolving the server here also caches it on the account, so saving changes this
            // object's state.
            if (this.server == null)
            {
                this.server = MobileAuthData.getInstance().getServerForAddress(this.serverAddress, this.serverPort);
            }
            if (this.server != null && this.server.getAddress() != null)
            {
                dict.Add(KeyHostAddress, this.server.getAddress());
            }
            // If no server resolves, neither host nor port is written, and a later reload leaves
            // the address null and the port 0.
            if (this.server != null)
            {
                dict.Add(KeyPortNumber, this.server.getPort().ToString());
            }

            // deviceName is written even when null, which Dictionary allows as a value.
            dict.Add(KeyDeviceName, this.deviceName);
            dict.Add(KeyDeviceIndex, this.deviceIndex.ToString());

        }

        /// <summary>
        /// This accessor and the three below dereference server right after getServer; if the
        /// lookup yields null they throw NullReferenceException.
        /// </summary>
        public string getHostAddress()
        {
            getServer();
            return server.getAddress();
        }

        public int getPortNumber()
        {
            getServer();
            return server.getPort();
        }

        public String getFallbackHostAddress()
        {
            getServer();
            return server.getFallbackAddress();
        }

        public int getFallbackPortNumber()
        {
            getServer();
            return server.getFallbackPort();
        }

        /// <summary>
        /// Unlike getHostAddress, this returns null instead of throwing when no server can be
        /// resolved.
        /// </summary>
        public string getServerAddressString()
        {
            if (this.server != null)
            {
                return this.server.getServerAddressString();
            }

            getServer();
            return this.server == null ? null : this.server.getServerAddressString();
        }

        public bool isPasscodeNumeric()
        {
            return this.numericPasscodeLength > 0;
        }

        /// <summary>
        /// States that still leave the account usable return false, including a temporary lock. For
        /// example, StateTemporarilyLocked gives false, while StateIrrevocablyLocked or
        /// StateMissingKey gives true.
        /// </summary>
        public bool isInoperative()
        {
            switch (this.state)
            {
                case ElleBexIDState.StateValid:
                case ElleBexIDState.StateOtherDeviceUUID:
                case ElleBexIDState.StateInactive:
                case ElleBexIDState.StateTemporarilyLocked:
                    return false;
                case ElleBexIDState.StateMissingKey:
                case ElleBexIDState.StateIrrevocablyLocked:
                case ElleBexIDState.StateInvalidKeyID:
                case ElleBexIDState.StateIDDoesntExist:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Only StateOtherDeviceUUID and StateTemporarilyLocked return true, and a log line is
        /// written on each such call.
        /// </summary>
        public bool needsKeypairExchange()
        {
            switch (this.state)
            {
                case ElleBexIDState.StateOtherDeviceUUID:
                case ElleBexIDState.StateTemporarilyLocked:
                    Log.write("ID " + this.getUserID() + " needs a keypair exchange because state is " + state);
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The clone shares the same IdentityServer object, not a copy. Its device name comes from
        /// the parameterless constructor's host-name lookup, not from this instance.
        /// </summary>
        public Object Clone()
        {
            MobileAuthAccount clone = new MobileAuthAccount();
            clone.accountDescription = this.accountDescription;
            clone.accountID = this.accountID;
            clone.deviceID = this.deviceID;
            clone.enabled = this.enabled;
            clone.keyEncryptionFormat = this.keyEncryptionFormat;
            clone.keyID = this.keyID;
            clone.keyLength = this.keyLength;
            clone.numericPasscodeLength = this.numericPasscodeLength;
            clone.server = this.server;
            clone.state = this.state;
            clone.userID = this.userID;
            clone.deviceIndex = this.deviceIndex;
            return clone;
        }

        /// <summary>
        /// Every private-key method uses this name as its storage key, so accountID 7 maps to
        /// "mobileAuth/privateKey:7". Changing accountID points later calls at a different stored
        /// key.
        /// </summary>
        public String getPrivateKeyName()
        {
            return "mobileAuth/privateKey:" + this.accountID;
        }

        public bool hasPrivateKey()
        {
            InternalStorage storage = InternalStorage.getInstance();
            return storage.hasKey(this.getPrivateKeyName());
        }

        public void deletePrivateKey()
        {
            InternalStorage storage = InternalStorage.getInstance();
            storage.deleteKey(this.getPrivateKeyName());
        }

        /// <summary>
        /// Always encrypts with PBKDF2 and sets the format to match, so a later decryptPrivateKey
        /// takes the PBKDF2 branch. The format must also be persisted through saveToDictionary for
        /// that to hold after a reload.
        /// </summary>
        public void savePrivateKey(SecPrivateKeyRSA key, string password)
        {
            byte[] privateKeyData = SafeKey.encryptPrivateKey(key, password, SafeKey.KeyDerivationType.PBKDF2);
            this.keyEncryptionFormat = KeyEncryptionFormat.AES256PBKDF2EncryptionFormat;
            InternalStorage storage = InternalStorage.getInstance();
            storage.saveKey(this.getPrivateKeyName(), privateKeyData);
        }

        /// <summary>
        /// Stores the bytes as given and leaves keyEncryptionFormat unchanged, so the caller must
        /// set a format that matches how keyData was encrypted.
        /// </summary>
        public void savePrivateKeyData(byte[] keyData)
        {
            InternalStorage storage = InternalStorage.getInstance();
            storage.saveKey(this.getPrivateKeyName(), keyData);
        }

        /// <summary>
        /// Loads the stored bytes and decrypts them with the scheme named by keyEncryptionFormat,
        /// passing keyLength as the expected key size. UnknownEncryptionFormat, or any other value,
        /// is logged and returns null.
        /// </summary>
        public SecPrivateKeyRSA decryptPrivateKey(string password)
        {
            InternalStorage storage = InternalStorage.getInstance();
            byte[] privateKeyData = storage.loadKey(this.getPrivateKeyName());
            switch (this.keyEncryptionFormat)
            {
                case KeyEncryptionFormat.AES256PBKDF1EncryptionFormat:
                    return SafeKey.decryptPrivateKey(privateKeyData, password, this.keyLength, SafeKey.KeyDerivationType.PBKDF1);
                case KeyEncryptionFormat.AES256PBKDF2EncryptionFormat:
                    return SafeKey.decryptPrivateKey(privateKeyData, password, this.keyLength, SafeKey.KeyDerivationType.PBKDF2);
                default:
                    Log.write("MobileAuthAccount :Unknown key encryption format specifier: " + keyEncryptionFormat);
                    return null;
            }
        }

        public int getAccountID()
        {
            return accountID;
        }

        public void setAccountID(int accountID)
        {
            this.accountID = accountID;
        }

        public bool isEnabled()
        {
            return enabled;
        }

        public void setEnabled(bool enabled)
        {
            this.enabled = enabled;
        }

        public string getUserID()
        {
            return userID;
        }

        public void setUserID(string userID)
        {
            this.userID = userID;
        }

        public string getAccountDescription()
        {
            return accountDescription;
        }

        public void setAccountDescription(string accountDescription)
        {
            this.accountDescription = accountDescription;
        }

        public int getNumericPasscodeLength()
        {
            return numericPasscodeLength;
        }

        public void setNumericPasscodeLength(int numericPasscodeLength)
        {
            this.numericPasscodeLength = numericPasscodeLength;
        }

        public IdentityServer getServer()
        {
            if (this.server == null)
            {
                this.server = MobileAuthData.getInstance().getServerForAddress(this.serverAddress, this.serverPort);
            }
            return this.server;
        }

        public void setServer(IdentityServer server)
        {
            this.server = server;
        }

        public int getKeyLength()
        {
            return keyLength;
        }

        public void setKeyLength(int keyLength)
        {
            this.keyLength = keyLength;
        }

        public int getKeyID()
        {
            return keyID;
        }

        public void setKeyID(int keyID)
        {
            this.keyID = keyID;
        }

        public KeyEncryptionFormat getKeyEncryptionFormat()
        {
            return keyEncryptionFormat;
        }

        public void setKeyEncryptionFormat(KeyEncryptionFormat keyEncryptionFormat)
        {
            this.keyEncryptionFormat = keyEncryptionFormat;
        }

        public string getDeviceID()
        {
            return deviceID;
        }

        public void setDeviceID(string deviceID)
        {
            this.deviceID = deviceID;
        }

        public void setDeviceIndex(uint deviceIndex)
        {
            this.deviceIndex = deviceIndex;
        }

        public ElleBexIDState getState()
        {
            return state;
        }

        public void setState(ElleBexIDState state)
        {
            this.state = state;
        }

        public int getReceivedTicketsCount()
        {
            return receivedTicketsCount;
        }

        /// <summary>
        /// Dns.GetHostName returns the local machine's host name and throws SocketException if the
        /// name cannot be read.
        /// </summary>
        public void assignDeviceName()
        {
            this.deviceName = Dns.GetHostName();
        }
        public string getDeviceName()
        {
            return this.deviceName;
        }

        public uint getDeviceIndex()
        {
            return this.deviceIndex;
        }

        public void setReceivedTicketsCount(int receivedTicketsCount)
        {
            this.receivedTicketsCount = receivedTicketsCount;
        }

        /// <summary>
        /// Produces "userID (host:port)"; it goes through getHostAddress, so it throws when no
        /// server can be resolved.
        /// </summary>
        public override string ToString()
        {
            return this.getUserID() + " (" + this.getHostAddress() + ":" + this.getPortNumber() + ")";
        }
    }
}

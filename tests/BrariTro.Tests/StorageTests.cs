/*
 * Checks how the program stores its IDs. newAccount builds an account with IDs from the
 * MobileAuthData singleton, and ServerTests reuses it. One test saves a private key and decrypts
 * it under both key derivation formats. The other writes accounts to disk and reads them back
 * through a new MobileAuthData, as the next program start would. Accounts added here stay in the
 * shared singleton for later tests.
 */
using System.Collections.Generic;
using BrariTro.CoreClasses.Cryptography.CryptoLib;
using BrariTro.Model;
using Xunit;

namespace BrariTro.Tests
{
    /// <summary>
    /// The IDs, their servers and their keys as the program keeps them between starts.
    /// </summary>
    public class StorageTests
    {
        /// <summary>
        /// Internal so that ServerTests can reuse it; the key ID and key length are defaults
        /// callers may overwrite, as register does with key ID 7.
        /// </summary>
        internal static MobileAuthAccount newAccount(string userID, IdentityServer server)
        {
            MobileAuthAccount account = new MobileAuthAccount();
            account.setAccountID(MobileAuthData.getInstance().getNextAvailableAccountID());
            account.setServer(server);
            account.setUserID(userID);
            account.setDeviceID(MobileAuthData.getInstance().generateDeviceID());
            account.setKeyEncryptionFormat(MobileAuthAccount.KeyEncryptionFormat.AES256PBKDF2EncryptionFormat);
            account.setKeyID(1);
            account.setKeyLength(2048);
            account.setEnabled(true);
            return account;
        }

        [Fact]
        public void PrivateKeyOpensOnlyWithItsPassword()
        {
            // The server entry is never contacted; this test only stores and opens keys.
            MobileAuthAccount account = newAccount("keyholder", new IdentityServer("localhost", 1));
            account.savePrivateKey(Keys.pair.getPrivate(), "secret password");

            Assert.True(account.hasPrivateKey());
            SecPrivateKeyRSA key = account.decryptPrivateKey("secret password");
            Assert.Equal(Keys.pair.getPrivate().getModulus(), key.getModulus());
            Assert.Equal(Keys.pair.getPrivate().getPrivExponent(), key.getPrivExponent());
            // A password differing by one letter gives null, not a wrong key.
            Assert.Null(account.decryptPrivateKey("secret passwort"));

            // The old format derives its AES key with PBKDF1.
            account.savePrivateKeyData(SafeKey.encryptPrivateKey(Keys.pair.getPrivate(), "old", SafeKey.KeyDerivationType.PBKDF1));
            account.setKeyEncryptionFormat(MobileAuthAccount.KeyEncryptionFormat.AES256PBKDF1EncryptionFormat);
            Assert.Equal(Keys.pair.getPrivate().getModulus(), account.decryptPrivateKey("old").getModulus());
            // Under the PBKDF1 format the earlier password no longer opens the data.
            Assert.Null(account.decryptPrivateKey("secret password"));

            account.deletePrivateKey();
            Assert.False(account.hasPrivateKey());
        }

        [Fact]
        public void AccountsAndServersAreWrittenAndReadBack()
        {
            MobileAuthData data = MobileAuthData.getInstance();
            IdentityServer server = new IdentityServer("id.example.test", 8443);
            MobileAuthAccount stored = newAccount("stored", server);
            stored.setAccountDescription("Work");
            stored.setDeviceIndex(3);
            // A separate IdentityServer object with the same host and port; after reading back,
            // both accounts share one server entry, as checked below.
            MobileAuthAccount disabled = newAccount("disabled", new IdentityServer("id.example.test", 8443));
            data.addIdentity(stored);
            data.addIdentity(disabled);
            data.disableIdentity(disabled);
            // The device ID generated before writing must come back the same after reading, so it
            // is part of the saved data.
            string deviceID = data.generateDeviceID();
            data.writeData();

            // The next start of the program reads what this one wrote.
            data = new MobileAuthData();
            data.readData();
            MobileAuthAccount read = data.getAccount("stored", "id.example.test", 8443);
            Assert.Equal("Work", read.getAccountDescription());
            Assert.Equal(3u, read.getDeviceIndex());
            Assert.Equal(stored.getAccountID(), read.getAccountID());
            Assert.Equal(MobileAuthAccount.KeyEncryptionFormat.AES256PBKDF2EncryptionFormat, read.getKeyEncryptionFormat());
            // The port is part of the lookup: the same user and host on port 443 finds nothing.
            Assert.Null(data.getAccount("stored", "id.example.test", 443));
            // getAccount does not return disabled accounts; they are reached through
            // getDisabledAccount.
            Assert.Null(data.getAccount("disabled", "id.example.test", 8443));
            Assert.True(data.hasDisabledAccounts());
            Assert.Equal(deviceID, data.generateDeviceID());
            // Both IDs share the one server entry.
            Assert.Same(read.getServer(), data.getDisabledAccount(data.getDisabledIdentitiesCount() - 1).getServer());
            Assert.True(data.getNextAvailableAccountID() > disabled.getAccountID());

            // An ID saved while no known server matched it is read back without one.
            Dictionary<string, string> saved = new Dictionary<string, string>();
            // saveToDictionary and the dictionary constructor round-trip an account whose server
            // is null.
            newAccount("serverless", null).saveToDictionary(saved);
            MobileAuthAccount serverless = new MobileAuthAccount(saved);
            Assert.Equal("serverless", serverless.getUserID());
            Assert.Null(serverless.getServerAddressString());
            // Two servers built from empty dictionaries must be equal and hash alike, or the
            // HashSet would not find one by the other.
            Assert.Contains(new IdentityServer(new Dictionary<string, string>()), new HashSet<IdentityServer> { new IdentityServer(new Dictionary<string, string>()) });
        }
    }
}

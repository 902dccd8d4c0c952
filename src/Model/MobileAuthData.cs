using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Web.Script.Serialization;
using BrariTro.Storage;

namespace BrariTro.Model
{
    /// <summary>
    /// The IDs of this device, enabled and disabled, and their servers. They are kept in
    /// MobileAuthData.json in the program's folder, as the dictionaries that MobileAuthAccount and
    /// IdentityServer write; the device id is kept there too.
    /// </summary>
    public class MobileAuthData
    {
        private static MobileAuthData instance;

        private List<MobileAuthAccount> enabledAccounts = new List<MobileAuthAccount>();
        private List<MobileAuthAccount> disabledAccounts = new List<MobileAuthAccount>();
        private List<IdentityServer> servers = new List<IdentityServer>();
        private string deviceID;
        private bool loaded;

        public static MobileAuthData getInstance()
        {
            if (instance == null)
            {
                instance = new MobileAuthData();
                instance.readData();
            }
            return instance;
        }

        internal MobileAuthData()
        {
        }

        private static string getFile()
        {
            return Path.Combine(InternalStorage.getFolder(), "MobileAuthData.json");
        }

        /// <summary>
        /// Reads the IDs and servers from the file the first time; after that the ones in memory,
        /// which writeData saves, are the current ones.
        /// </summary>
        public void readData()
        {
            string file = getFile();
            if (loaded || !File.Exists(file))
            {
                return;
            }
            loaded = true;
            Dictionary<string, object> data = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(File.ReadAllText(file));
            deviceID = (string)data["deviceID"];
            servers = new List<IdentityServer>();
            foreach (Dictionary<string, object> dict in (IEnumerable)data["servers"])
            {
                servers.Add(new IdentityServer(toStrings(dict)));
            }
            enabledAccounts = new List<MobileAuthAccount>();
            disabledAccounts = new List<MobileAuthAccount>();
            foreach (Dictionary<string, object> dict in (IEnumerable)data["accounts"])
            {
                MobileAuthAccount account = new MobileAuthAccount(toStrings(dict));
                (account.isEnabled() ? enabledAccounts : disabledAccounts).Add(account);
            }
        }

        private static Dictionary<string, string> toStrings(Dictionary<string, object> dict)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (KeyValuePair<string, object> entry in dict)
            {
                result.Add(entry.Key, (string)entry.Value);
            }
            return result;
        }

        public void writeData()
        {
            List<Dictionary<string, string>> serverDicts = new List<Dictionary<string, string>>();
            foreach (IdentityServer server in servers)
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                server.saveToDictionary(dict);
                serverDicts.Add(dict);
            }
            List<Dictionary<string, string>> accountDicts = new List<Dictionary<string, string>>();
            List<MobileAuthAccount> accounts = new List<MobileAuthAccount>(enabledAccounts);
            accounts.AddRange(disabledAccounts);
            foreach (MobileAuthAccount account in accounts)
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                account.saveToDictionary(dict);
                accountDicts.Add(dict);
            }
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["deviceID"] = deviceID;
            data["servers"] = serverDicts;
            data["accounts"] = accountDicts;
            File.WriteAllText(getFile(), new JavaScriptSerializer().Serialize(data));
        }

        public int getIdentitiesCount()
        {
            return enabledAccounts.Count + disabledAccounts.Count;
        }

        public int getEnabledIdentitiesCount()
        {
            return enabledAccounts.Count;
        }

        public MobileAuthAccount getEnabledAccount(int index)
        {
            return enabledAccounts[index];
        }

        public int getDisabledIdentitiesCount()
        {
            return disabledAccounts.Count;
        }

        public MobileAuthAccount getDisabledAccount(int index)
        {
            return disabledAccounts[index];
        }

        public bool hasDisabledAccounts()
        {
            return disabledAccounts.Count > 0;
        }

        public void enableIdentity(MobileAuthAccount account)
        {
            disabledAccounts.Remove(account);
            account.setEnabled(true);
            enabledAccounts.Add(account);
        }

        public void disableIdentity(MobileAuthAccount account)
        {
            enabledAccounts.Remove(account);
            account.setEnabled(false);
            disabledAccounts.Add(account);
        }

        public void removeDisableIdentity(MobileAuthAccount account)
        {
            disabledAccounts.Remove(account);
        }

        /// <summary>
        /// Adds an enabled ID, and its server if no known server has the same address and port.
        /// </summary>
        public void addIdentity(MobileAuthAccount account)
        {
            IdentityServer server = account.getServer();
            IdentityServer known = getServerForAddress(server.getAddress(), server.getPort());
            if (known == null)
            {
                servers.Add(server);
            }
            else
            {
                account.setServer(known);
            }
            account.setEnabled(true);
            enabledAccounts.Add(account);
        }

        /// <summary>
        /// One more than the highest account id in use; it names the ID's private key.
        /// </summary>
        public int getNextAvailableAccountID()
        {
            int next = 1;
            foreach (MobileAuthAccount account in enabledAccounts)
            {
                next = Math.Max(next, account.getAccountID() + 1);
            }
            foreach (MobileAuthAccount account in disabledAccounts)
            {
                next = Math.Max(next, account.getAccountID() + 1);
            }
            return next;
        }

        /// <summary>
        /// This device's id: made once for this user on this machine, and kept.
        /// </summary>
        public string generateDeviceID()
        {
            if (deviceID == null)
            {
                deviceID = Guid.NewGuid().ToString();
                writeData();
            }
            return deviceID;
        }

        public IdentityServer getDefaultIdentityServer()
        {
            IdentityServer server = new IdentityServer(ElleBexerAppProperties.defaultPKIServerAddress(), ElleBexerAppProperties.defaultPKIServerPort());
            server.setName(Resources.ElleBexerProperties.ellebexid_default_server_name);
            return server;
        }

        /// <summary>
        /// The known server with this address and port, or null.
        /// </summary>
        public IdentityServer getServerForAddress(string address, int port)
        {
            return servers.Find(server => server.getAddress() == address && server.getPort() == port);
        }

        /// <summary>
        /// The enabled ID with this user ID on this server, or null.
        /// </summary>
        public MobileAuthAccount getAccount(string userID, string address, int port)
        {
            return enabledAccounts.Find(account => account.getUserID() == userID
                && account.getHostAddress() == address && account.getPortNumber() == port);
        }

        /// <summary>
        /// The position of the ID with this user ID in the enabled list, or -1.
        /// </summary>
        public int getPosition(string userID)
        {
            return enabledAccounts.FindIndex(account => account.getUserID() == userID);
        }
    }
}

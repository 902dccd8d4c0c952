/*
 * Holds settings and keys in one lazily created singleton whose string dictionary is loaded from
 * disk once, in the constructor. Reads and writes of the dictionary go through get and set under a
 * lock on it. Each public setter changes the dictionary and then calls save, which rewrites the
 * whole file. Numbers and flags are stored as their ToString text and parsed back on read, and
 * keys as Base64.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web.Script.Serialization;

namespace BrariTro.Storage
{
    /// <summary>
    /// The program's small settings and key store: proxy settings, the tutorial flag and named
    /// binary blobs (the encrypted private keys). Kept as one JSON object of strings in
    /// InternalStorage.json, in the program's folder beside the log; every change is written at once.
    /// </summary>
    public class InternalStorage
    {
        private const string kProxyUsage = "proxyUsage";
        private const string kProxyHost = "proxyHost";
        private const string kProxyPort = "proxyPort";
        private const string kProxyUser = "proxyUser";
        private const string kProxyPassword = "proxyPassword";
        private const string kShowTutorial = "showTutorial";
        /// <summary>
        /// Puts stored blobs in their own key space, apart from the setting names above;
        /// saveKey("3", data) stores under "key:3".
        /// </summary>
        private const string kKeyPrefix = "key:";

        private static InternalStorage instance;

        private readonly string file;
        private readonly Dictionary<string, string> values;

        public static InternalStorage getInstance()
        {
            if (instance == null)
            {
                instance = new InternalStorage();
            }
            return instance;
        }

        /// <summary>
        /// The program's folder under the user's application data, where the log lives too.
        /// </summary>
        public static string getFolder()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ElleBex ID");
            // CreateDirectory does nothing when the folder exists, so every call returns a usable
            // path; MobileAuthData and ElleBexIDHistory rely on this before writing there.
            Directory.CreateDirectory(folder);
            return folder;
        }

        private InternalStorage()
        {
            file = Path.Combine(getFolder(), "InternalStorage.json");
            // A missing file gives an empty dictionary, so every getter returns its default until
            // the first save.
            values = File.Exists(file)
                ? new JavaScriptSerializer().Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
                : new Dictionary<string, string>();
        }

        private string get(string key)
        {
            lock (values)
            {
                string value;
                // TryGetValue leaves value null for a missing key, so get returns null instead of
                // throwing, and callers treat null as unset.
                values.TryGetValue(key, out value);
                return value;
            }
        }

        private void set(string key, string value)
        {
            lock (values)
            {
                // Setting null deletes the entry; this is how deleteKey removes a key and how a
                // null proxy host or user drops out of the file.
                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value;
                }
            }
        }

        private void save()
        {
            lock (values)
            {
                // Runs under the same lock as get and set, so no set can change the dictionary
                // while it is being serialized.
                File.WriteAllText(file, new JavaScriptSerializer().Serialize(values));
            }
        }

        /// <summary>
        /// 0 no proxy, 1 the system's proxy, 2 the proxy set by hand.
        /// </summary>
        public int getProxyUsage()
        {
            // A missing entry reads as "0", no proxy; int.Parse throws if the stored text is not
            // an integer.
            return int.Parse(get(kProxyUsage) ?? "0");
        }

        public string getProxyHost()
        {
            return get(kProxyHost);
        }

        public int getProxyPort()
        {
            return int.Parse(get(kProxyPort) ?? "0");
        }

        public string getProxyUser()
        {
            return get(kProxyUser);
        }

        public string getProxyPassword()
        {
            return get(kProxyPassword);
        }

        public void setProxySettings(int usage, string host, int port, string user, string password)
        {
            set(kProxyUsage, usage.ToString());
            set(kProxyHost, host);
            set(kProxyPort, port.ToString());
            set(kProxyUser, user);
            set(kProxyPassword, password);
            save();
        }

        public bool showTutorial()
        {
            // Only the exact text false.ToString() turns the tutorial off; a missing entry gives
            // true, so a fresh store shows it.
            return get(kShowTutorial) != false.ToString();
        }

        public void setShowTutorial(bool show)
        {
            set(kShowTutorial, show.ToString());
            save();
        }

        public bool hasKey(string name)
        {
            return get(kKeyPrefix + name) != null;
        }

        public void deleteKey(string name)
        {
            set(kKeyPrefix + name, null);
            save();
        }

        public void saveKey(string name, byte[] data)
        {
            set(kKeyPrefix + name, Convert.ToBase64String(data));
            // The bytes become Base64 text because the dictionary holds only strings; loadKey
            // decodes them back.
            save();
        }

        /// <summary>
        /// Null when no key of that name is stored.
        /// </summary>
        public byte[] loadKey(string name)
        {
            string data = get(kKeyPrefix + name);
            return data == null ? null : Convert.FromBase64String(data);
        }
    }
}

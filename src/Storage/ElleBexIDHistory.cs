using System;
using System.IO;

namespace BrariTro.Storage
{
    /// <summary>
    /// The history of sign-ins: one line for each, appended to History.txt in the program's folder.
    /// </summary>
    public class ElleBexIDHistory
    {
        private static ElleBexIDHistory instance;

        public static ElleBexIDHistory getInstance()
        {
            if (instance == null)
            {
                instance = new ElleBexIDHistory();
            }
            return instance;
        }

        public void addHistoryItem(string item)
        {
            lock (this)
            {
                File.AppendAllText(Path.Combine(InternalStorage.getFolder(), "History.txt"), item + Environment.NewLine);
            }
        }
    }
}

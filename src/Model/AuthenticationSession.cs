/*
 * Holds the data for one authentication session as plain fields with get/set pairs: a numeric
 * session id, four icon byte arrays, the server's name, address and trust value, a transaction
 * message with a list of string-array metadata, and a flag for showing icons. No method validates
 * or derives anything. Each setter stores its argument as given, null included, and each getter
 * returns the stored value or reference. The file also declares an empty internal TutorialProxy
 * class that has only a parameterless constructor.
 */
using System.Collections.Generic;

namespace BrariTro.Model
{
    public class AuthenticationSession
    {
        private long sessionId;

       
        /// <summary>
        /// The icon arrays start as null and are stored by reference, so a caller that changes an
        /// array after setting it, or after getting it, also changes what this session returns.
        /// </summary>
        private byte[] passIcon = null;
        private byte[] otherIcon1 = null;
        private byte[] otherIcon2 = null;
        private byte[] otherIcon3 = null;
        
        /// <summary>
        /// These are plain int codes in static fields that can be reassigned, not constants;
        /// nothing in this class checks serverTrust against them.
        /// </summary>
        public static int kNoCertificate = 0;
        public static int kValidCertificate = 1;
        public static int kValidEVCertificate = 2;

        private string serverName;
        private string serverAddress;
        private int serverTrust;
        private bool showAccessPassIcons;
        private string transactionMsg;
        /// <summary>
        /// Each list entry is a string array whose length and meaning are set by whoever fills the
        /// list; the getter returns the same list object, not a copy.
        /// </summary>
        private LinkedList<string[]> transactionMetaInfo;

        public long getSessionID()
        {
            return this.sessionId;
        }

        public void setSessionID(long sessionId)
        {
            this.sessionId = sessionId;
        }

        public byte[] getPassIcon()
        {
            return this.passIcon;
        }

        public void setPassIcon(byte[] passIcon)
        {
            this.passIcon = passIcon;
        }

        public byte[] getOtherIcon1()
        {
            return this.otherIcon1;
        }

        public void setOtherIcon1(byte[] otherIcon1)
        {
            this.otherIcon1 = otherIcon1;
        }

        public byte[] getOtherIcon2()
        {
            return this.otherIcon2;
        }

        public void setOtherIcon2(byte[] otherIcon2)
        {
            this.otherIcon2 = otherIcon2;
        }

        public byte[] getOtherIcon3()
        {
            return this.otherIcon3;
        }

        public void setOtherIcon3(byte[] otherIcon3)
        {
            this.otherIcon3 = otherIcon3;
        }

        public string getServerName()
        {
            return this.serverName;
        }

        public void setServerName(string serverName)
        {
            this.serverName = serverName;
        }

        public string getServerAddress()
        {
            return this.serverAddress;
        }

        public void setServerAddress(string serverAddress)
        {
            this.serverAddress = serverAddress;
        }

        public int getServerTrust()
        {
            return this.serverTrust;
        }

        public void setServerTrust(int serverTrust)
        {
            this.serverTrust = serverTrust;
        }

        public string getTransactionMsg()
        {
            return this.transactionMsg;
        }

        public void setTransactionMsg(string transactionMsg)
        {
            this.transactionMsg = transactionMsg;
        }

        public LinkedList<string[]> getTransactionMetaInfo()
        {
            return this.transactionMetaInfo;
        }

        public void setTransactionMetaInfo(LinkedList<string[]> transactionMetaInfo)
        {
            this.transactionMetaInfo = transactionMetaInfo;
        }

        public bool isShowAccessPassIcons()
        {
            return this.showAccessPassIcons;
        }

        public void setShowAccessPassIcons(bool showAccessPassIcons)
        {
            this.showAccessPassIcons = showAccessPassIcons;
        }
    }

    /// <summary>
    /// Has no fields or behaviour of its own; constructing one does nothing.
    /// </summary>
    class TutorialProxy
    {
        public TutorialProxy()
        {
        }
    }
}

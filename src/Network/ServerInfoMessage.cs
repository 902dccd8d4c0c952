/*
 * Holds one info notice (its text, an optional user ID and a server name) together with the server
 * host and port read from an ElleBexIDApi, plus a lazily created list of notices already shown.
 * Equality and hashing go by field values, so hasInfoMessageBeenShown finds a notice when any
 * instance with the same fields is in the list, not only the same object. clearShownInfoMessages
 * drops the list, and the next addShownInfoMessage starts a new one.
 */
using System;
using System.Collections.Generic;
using System.Windows;
namespace BrariTro.Network
{
    public class ServerInfoMessage
    {
        private string infoMessage;

        private string userID;

        private string serverAddress;

        private int serverPort;

        private string serverName;

        /// <summary>
        /// Null until the first addShownInfoMessage and again after clearShownInfoMessages;
        /// hasInfoMessageBeenShown answers false while it is null.
        /// </summary>
        private List<ServerInfoMessage> shownMessages;

        public void addShownInfoMessage(ServerInfoMessage infoMsg)
        {
            if (this.shownMessages == null)
            {
                this.shownMessages = new List<ServerInfoMessage>();
            }
            this.shownMessages.Add(infoMsg);
        }
        public bool hasInfoMessageBeenShown(ServerInfoMessage infoMsg)
        {
            return this.shownMessages != null && this.shownMessages.Contains(infoMsg);
        }

        public void clearShownInfoMessages()
        {
            if (this.shownMessages != null)
            {
                this.shownMessages.Clear();
            }
            this.shownMessages = null;
        }

        /// <summary>
        /// Leaves the user ID null, which equals matches only against another null user ID.
        /// </summary>
        public ServerInfoMessage(string infoMessage, string serverName, ElleBexIDApi serverAPI) : this(infoMessage, null, serverName, serverAPI)
        {
        }

        public ServerInfoMessage(string infoMessage, string userID, string serverName, ElleBexIDApi serverAPI)
        {
            this.infoMessage = infoMessage;
            this.userID = userID;
            this.serverName = serverName;
            // serverAPI must not be null; host and port are read once here, so later changes in
            // serverAPI do not reach this notice.
            this.serverAddress = serverAPI.getHostAddress();
            this.serverPort = serverAPI.getPortNumber();
        }
        /// <summary>
        /// Folds the fields in a fixed order with multiplier 31, starting from 1, with null
        /// counting as 0 and int overflow wrapping. With every field null and port 0 the value
        /// grows 31, 961, 29791, 923521, 28629151 and ends at 887503681.
        /// </summary>
        public int hashCode()
        {
            int num = 31;
            int num2 = 1;
            num2 = num * num2 + ((this.infoMessage != null) ? this.infoMessage.GetHashCode() : 0);
            num2 = num * num2 + ((this.serverAddress != null) ? this.serverAddress.GetHashCode() : 0);
            num2 = num * num2 + ((this.serverName != null) ? this.serverName.GetHashCode() : 0);
            num2 = num * num2 + this.serverPort;
            num2 = num * num2 + ((this.shownMessages != null) ? this.shownMessages.GetHashCode() : 0);
            return num * num2 + ((this.userID != null) ? this.userID.GetHashCode() : 0);
        }

        /// <summary>
        /// Routes hash-based collections to the same field combination that equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            return hashCode();
        }

        /// <summary>
        /// The shown list compares notices by content, as equals does.
        /// </summary>
        public override bool Equals(object obj)
        {
            return equals(obj);
        }

        /// <summary>
        /// Two notices are equal when text, server address, server name, port, shown list and user
        /// ID all match. Two nulls count as a match, and a null never matches a non-null value.
        /// </summary>
        public bool equals(object obj)
        {
            if (this == obj)
            {
                return true;
            }
            if (obj == null)
            {
                return false;
            }
            if (!(obj is ServerInfoMessage))
            {
                return false;
            }
            ServerInfoMessage serverInfoMessage = (ServerInfoMessage)obj;
            if (this.infoMessage == null)
            {
                if (serverInfoMessage.infoMessage != null)
                {
                    return false;
                }
            }
            else if (!this.infoMessage.Equals(serverInfoMessage.infoMessage))
            {
                return false;
            }
            if (this.serverAddress == null)
            {
                if (serverInfoMessage.serverAddress != null)
                {
                    return false;
                }
            }
            else if (!this.serverAddress.Equals(serverInfoMessage.serverAddress))
            {
                return false;
            }
            if (this.serverName == null)
            {
                if (serverInfoMessage.serverName != null)
                {
                    return false;
                }
            }
            else if (!this.serverName.Equals(serverInfoMessage.serverName))
            {
                return false;
            }
            if (this.serverPort != serverInfoMessage.serverPort)
            {
                return false;
            }
            // A null list and an empty list differ here, and two non-null lists match only when
            // they are the same List object, because List<T> keeps the reference Equals of object.
            if (this.shownMessages == null)
            {
                if (serverInfoMessage.shownMessages != null)
                {
                    return false;
                }
            }
            else if (!this.shownMessages.Equals(serverInfoMessage.shownMessages))
            {
                return false;
            }
            if (this.userID == null)
            {
                if (serverInfoMessage.userID != null)
                {
                    return false;
                }
            }
            else if (!this.userID.Equals(serverInfoMessage.userID))
            {
                return false;
            }
            return true;
        }
    }
}

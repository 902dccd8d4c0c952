/*
 * Describes one identity server by its host address and port, with an optional fallback host and
 * port, a display name, a logo image name, a reachability state and two version fields. An
 * instance is built either from an address and port, which also chooses the logo, or from a string
 * dictionary keyed by the Key constants. saveToDictionary writes those same keys back, so name,
 * address, port, fallback address and fallback port survive a save and reload. Equality uses only
 * address and port, so entries that differ only in name or fallback count as the same server.
 */
using System;
using System.Collections.Generic;
using System.Security;
using BrariTro.Resources;

namespace BrariTro.Model
{
    public class IdentityServer : IEquatable<Object>
    {
        public string name { get; set; }
        private string address;
        private int port;
        private string logoImage;
        private IdentityServerState state;

        private string fallbackAddress;
        private int fallbackPort;

        private int elleBexerIDVersion;
        private string secPKIVersion;

        public static string KeyServerName = "servername";
        public static string KeyHostAddress = "hostaddress";
        public static string KeyPortNumber = "portnumber";
        public static string KeyFallbackHostAddress = "fallbackhostaddress";
        public static string KeyFallbackPortNumber = "fallbackportnumber";
        public static string KeyLogoImagePNGData = "logoImagepngdata";

        /// <summary>
        /// A new instance starts at ServerStateUnknown, because the state field is zero-initialised
        /// and no constructor sets it.
        /// </summary>
        public enum IdentityServerState
        {
             ServerStateUnknown = 0,
             ServerStateAvailable  = 1,
             ServerStateUnavailable = 2,
             ServerStateNetworkUnavailable = 3,
             ServerStateInvalidCert = 4,
             ServerRequiresNewerApp = 5,
             ServerIsInMaintenance = 6
         };

        /// <summary>
        /// address must not be null: setLogoImage calls address.Equals and would throw
        /// NullReferenceException.
        /// </summary>
        public IdentityServer(string address, int port)
        {
            this.address = address;
            this.port = port;
            this.setLogoImage();
        }

        /// <summary>
        /// Uses the default-server logo only when both the address (case-sensitive string equality)
        /// and the port match the app defaults; the default address on any other port gets the
        /// unknown-server logo.
        /// </summary>
        private void setLogoImage()
        {
            if (this.address.Equals(ElleBexerAppProperties.defaultPKIServerAddress())
                     && this.port == ElleBexerAppProperties.defaultPKIServerPort())
             {
                this.logoImage = ElleBexerProperties.ellebexid_server_logo_imagenames_map_mobile_ellebexerid_com_443;
                 return;
             }

             this.logoImage = ElleBexerProperties.ellebexid_server_logo_unknownserver_imagename;
        }

        /// <summary>
        /// Every key is optional, and an absent key leaves its field at null or 0. A port value
        /// that is not a valid int makes int.Parse throw FormatException or OverflowException, and
        /// the constructor fails.
        /// </summary>
        public IdentityServer(Dictionary<string, string> dict)
        {
            string dictValue;

            if (dict.ContainsKey(IdentityServer.KeyServerName))
            {

                if (!dict.TryGetValue(IdentityServer.KeyServerName, out dictValue))
                {
                    throw new Exception("No name of server found");
                }
                else
                {
                    this.name = dictValue;
                }
            }

            if (dict.ContainsKey(IdentityServer.KeyHostAddress))
            {
                if (!dict.TryGetValue(IdentityServer.KeyHostAddress, out this.address))
                {
                    throw new Exception("No address of server found");
                }
            }

            dictValue = "";
            if (dict.ContainsKey(IdentityServer.KeyPortNumber))
            {
                if (!dict.TryGetValue(IdentityServer.KeyPortNumber, out dictValue))
                {
                    throw new Exception("No port of server found");
                }
                this.port = int.Parse(dictValue);
            }

            if (dict.ContainsKey(IdentityServer.KeyFallbackHostAddress))
            {
                if (!dict.TryGetValue(IdentityServer.KeyFallbackHostAddress, out this.fallbackAddress))
                {
                    throw new Exception("No fallback server found");
                }
            }

            dictValue = "";
            if (dict.ContainsKey(IdentityServer.KeyFallbackPortNumber))
            {
                if (!dict.TryGetValue(IdentityServer.KeyFallbackPortNumber, out dictValue))
                {
                    throw new Exception("No fallback server port found");
                }
                this.fallbackPort = int.Parse(dictValue);
            }
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when a key is already present, so dict must not
        /// yet hold these keys. A null name, address or fallback address is left out, but both
        /// ports are always written, even when 0. State, logo and version fields are not saved.
        /// </summary>
        public void saveToDictionary(Dictionary<string, string> dict)
        {
            if (this.name != null)
            {
                dict.Add(IdentityServer.KeyServerName, this.name);
            }
            if (this.address != null)
            {
                dict.Add(IdentityServer.KeyHostAddress, this.address);
            }
            dict.Add(IdentityServer.KeyPortNumber, this.port.ToString());

            if (this.fallbackAddress != null)
            {
                dict.Add(IdentityServer.KeyFallbackHostAddress, this.fallbackAddress);
            }
            dict.Add(IdentityServer.KeyFallbackPortNumber, this.fallbackPort.ToString());
        }

        /// <summary>
        /// The port is left off only when it equals the app's default PKI port; for a non-default
        /// port such as 8443 the result is the address followed by ":8443".
        /// </summary>
        public string getServerAddressString(string serverAddress, int portNumber)
        {
            if (portNumber == ElleBexerAppProperties.defaultPKIServerPort())
            {
                return serverAddress;
            }

            return serverAddress + ":" + portNumber;
        }

        public string getServerAddressString()
        {
            return this.getServerAddressString(this.address, this.port);
        }

        public string getName()
        {
            return this.name;
        }

        public void setName(string name)
        {
            this.name = name;
        }

        public String getAddress()
        {
            return this.address;
        }

        public void setAddress(String address)
        {
            this.address = address;
        }

        public int getPort()
        {
            return this.port;
        }

        public void setPort(int port)
        {
            this.port = port;
        }

        public string getLogoImage()
        {
            return this.logoImage;
        }

        public void setLogoImage(string logoImage)
        {
            this.logoImage = logoImage;
        }

        public IdentityServerState getState()
        {
            return this.state;
        }

        public void setState(IdentityServerState state)
        {
            this.state = state;
        }

        public String getFallbackAddress()
        {
            return this.fallbackAddress;
        }

        public void setFallbackAddress(String fallbackAddress)
        {
            this.fallbackAddress = fallbackAddress;
        }

        public int getFallbackPort()
        {
            return this.fallbackPort;
        }

        public void setFallbackPort(int fallbackPort)
        {
            this.fallbackPort = fallbackPort;
        }  

        public int getElleBexerIDVersion()
        {
            return this.elleBexerIDVersion;
        }

        public void setElleBexerIDVersion(int elleBexerIDVersion)
        {
            this.elleBexerIDVersion = elleBexerIDVersion;
        }

        public string getSecPKIVersion()
        {
            return this.secPKIVersion;
        }

        public void setSecPKIVersion(string secPKIVersion)
        {
            this.secPKIVersion = secPKIVersion;
        }

        /// <summary>
        /// Requires the exact same runtime type, so an instance of a subclass never equals a base
        /// instance. Addresses compare with ordinal string equality, and two null addresses match.
        /// For example, the same address on ports 443 and 8443 gives false.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (this == obj)
                return true;
            if (obj == null)
                return false;
            if (this.GetType() != obj.GetType())
                return false;

            IdentityServer other = (IdentityServer)obj;

            if (address == null)
            {

                if (other.address != null)
                {
                    return false;
                }
            }
            else if (!address.Equals(other.address))
            {
                return false;
            }

            if (port != other.port)
                return false;
            return true;
        }

        /// <summary>
        /// Matches Equals, since equal servers share an address. Servers that differ only by port
        /// get the same hash, and so do servers without an address.
        /// </summary>
        public override int GetHashCode()
        {
            return address == null ? 0 : address.GetHashCode();
        }
    }
}

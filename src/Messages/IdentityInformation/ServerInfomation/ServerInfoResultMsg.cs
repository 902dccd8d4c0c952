/*
 * Reads the server-information reply: after the base result parameters, the next component is
 * decoded into a ServerInfoData that getServerInfo returns.
 */
using BrariTro.CoreClasses;
using BrariTro.CoreClasses.ASN._1;
using BrariTro.Model;

namespace BrariTro.Messages.IdentityInformation.ServerInfomation
{
    public class ServerInfoResultMsg : ResultCodeMsg
    {
        private ServerInfoData serverInfo;

        public ServerInfoResultMsg(int theTypeID, int theVersion) : base(theTypeID, theVersion)
        {
        }

        public override int getRequiredParameters(ASNSequenceOrSet msgBody)
        {
            // The base returns how many components it consumed, which is the index of the
            // server-info component.
            int parameterCount = base.getRequiredParameters(msgBody);
            // Post-increment reads at the old index and advances the count, so the returned value
            // points past this component either way.
            ASNObject valueObject = msgBody.getComponentAt(parameterCount++);
            if (valueObject is ASNSequenceOrSet)
            {
                ASNSequenceOrSet serverInfoSeg = (ASNSequenceOrSet)valueObject;
                serverInfo = new ServerInfoData(serverInfoSeg);
            }
            else
            {
                // On a type mismatch serverInfo stays null, and getServerInfo returns null.
                Log.write("ServerInfoResultMsg : The parameter serverInfo is not an ASNSequenceOrSet");
            }

            return parameterCount;
        }

        public ServerInfoData getServerInfo()
        {
            return serverInfo;
        }
    }
}

/*
 * Decodes the reply to a user-ID check: after the base result parameters it reads a boolean for
 * whether the ID exists and then a server-info sequence, exposed through userIDExists and
 * getServerInfo.
 */
using BrariTro.CoreClasses;
using BrariTro.CoreClasses.ASN._1;
using BrariTro.Model;

namespace BrariTro.Messages.IdentityInformation.ServerInfomation
{
    public class TestUserIDResultMsg : ResultCodeMsg
    {
        private bool userIDExistsBool;
        private ServerInfoData serverInfo;

        public TestUserIDResultMsg(int theTypeID, int theVersion) : base(theTypeID, theVersion)
        {
        }

        /// <summary>
        /// Sets the TestUserIDResultMsg type with version 1.
        /// </summary>
        public TestUserIDResultMsg() : base((int)MessageType.TestUserIDResultMsg, 1)
        {
        }

        public override int getRequiredParameters(ASNSequenceOrSet msgBody)
        {
            // The base returns the index of its first unread component, here the existence flag.
            int position = base.getRequiredParameters(msgBody);
            ASNObject valueObject = msgBody.getComponentAt(position++);
            if (valueObject is ASNBoolean)
            {
                ASNBoolean asnBool = (ASNBoolean)valueObject;
                this.userIDExistsBool = asnBool.getValue();
            }
            else
            {
                // On a type mismatch the flag keeps its default of false, so userIDExists reports
                // false.
                Log.write("TestUserIDResultMsg : getRequiredParameters: The parameter userIDExists is not an ASNBoolean");
            }

            // The server info is read at the next index whether or not the flag parsed, because
            // position advanced in both cases.
            valueObject = msgBody.getComponentAt(position++);
            if (valueObject is ASNSequenceOrSet)
            {
                ASNSequenceOrSet serverInfoSeg = (ASNSequenceOrSet)valueObject;
                serverInfo = new ServerInfoData(serverInfoSeg);
            }
            else
            {
                // Leaves serverInfo null, which getServerInfo then returns.
                Log.write("TestUserIDResultMsg : getRequiredParameters: The parameter serverInfo is not an ASNSequenceOrSet");
            }

            // Points past both components, for example 4 when the base consumed 2.
            return position;
        }

        public ServerInfoData getServerInfo()
        {
            return serverInfo;
        }

        public bool userIDExists()
        {
            return userIDExistsBool;
        }
    }
}

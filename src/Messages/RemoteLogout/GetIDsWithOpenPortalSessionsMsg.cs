using BrariTro.CoreClasses;
using BrariTro.CoreClasses.ASN._1;

namespace BrariTro.Messages.RemoteLogout
{


    /// <summary>
    /// This is the equivalent to <code>GetPortalSessionsMsg</code> without any credentials
    /// and the answer includes all IDs with open portal sessions.
    /// </summary>
    public class GetIDsWithOpenPortalSessionsMsg : ElleBexIDMsg
    {
        public GetIDsWithOpenPortalSessionsMsg() : base((int)ElleBexIDMsgTags.MSG_GET_IDS_WITH_OPEN_PORTAL_SESSIONS, 1)
        {
        }

        public override void addRequiredParameters(ASNSequenceOrSet msgBody)
        {
            base.addRequiredParameters(msgBody);
            // The caller is identified only by the value from getDeviceIDSha256Hash, never by a
            // user ID or key ID.
            msgBody.addComponent(new ASNOctetString(ElleBexIDMsg.getDeviceIDSha256Hash()));
        }
    }
}

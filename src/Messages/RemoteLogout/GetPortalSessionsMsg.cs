using BrariTro.CoreClasses;
using BrariTro.CoreClasses.ASN._1;

namespace BrariTro.Messages.RemoteLogout
{
    /// <summary>
    /// The message to get all ElleBex ID portal sessions.
    /// </summary>
    public class GetPortalSessionsMsg : AccountAccessMsg
    {
        /// <summary>
        /// The whole request is the account-access fields from the base class.
        /// </summary>
        public GetPortalSessionsMsg(string userID, int keyID, uint deviceIndex) : base((int)ElleBexIDMsgTags.MSG_GET_PORTAL_SESSIONS, 1, userID, keyID, deviceIndex)
        {
        }
    }
}

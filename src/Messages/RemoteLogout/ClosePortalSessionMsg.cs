/*
 * Asks to close one portal session. The base receives user ID, key ID and device ID, and the
 * session ID string is added as the last component of the body.
 */
using BrariTro.CoreClasses;
using BrariTro.CoreClasses.ASN._1;

namespace BrariTro.Messages.RemoteLogout
{


    /// <summary>
    /// This message will be send to stop an open portal session.
    /// </summary>
    public class ClosePortalSessionMsg : AccountAccessMsg
    {
        private string sessionID;

        public ClosePortalSessionMsg(string userID, int keyID, uint deviceID, string sessionID) : base((int)ElleBexIDMsgTags.MSG_CLOSE_PORTAL_SESSION, 1, userID, keyID, deviceID)
        {
            this.sessionID = sessionID;
        }

        public override void addRequiredParameters(ASNSequenceOrSet msgBody)
        {
            base.addRequiredParameters(msgBody);
            // The session ID goes out as UTF-8 text exactly as the caller gave it, with no check
            // of format or emptiness.
            msgBody.addComponent(new ASNUTF8String(sessionID));
        }
    }
}

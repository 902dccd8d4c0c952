/*
 * Pending-session request: message type 28, version 1, carrying only the fields AccountAccessMsg
 * encodes.
 */
using BrariTro.CoreClasses.SecPKIServer;

namespace BrariTro.Messages.Authentication {
    public class GetPendingSessionMsg : AccountAccessMsg {

		public GetPendingSessionMsg(string theUserID, int theKeyID, uint theDeviceID) : base(28, 1, theUserID, theKeyID, theDeviceID) {
		}

	}
}

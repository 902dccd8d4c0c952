/*
 * Tracks one identity server and the API object used to talk to it, and serves as that API's
 * listener so server results come back into this controller. Each newServerAPI call stops the API
 * object it replaces, creates a new one for a server address and port, and registers this
 * controller as its listener. serverInfoResult, handleResultCode and handleError write a new state
 * into the shared server field, then call didUpdateServerState or show an alert. The other
 * callbacks are empty virtual hooks for subclasses. The server field must be set through
 * newServerAPIForIdentityServer before any state-writing callback runs, because those callbacks
 * use it without a null check.
 */
using System;
using BrariTro.Network;
using BrariTro.Model;
using BrariTro.Messages;
using BrariTro.CoreClasses.ASN._1;

namespace BrariTro.Controller
{
    public class IdentityServerClientController : ElleBexIDApiListener, SecPKIServerAPIListener
    {
        /// <summary>
        /// The API object in use. It is replaced by newServerAPIForServer and set back to null by
        /// taskEnded when this same object reports that its task ended.
        /// </summary>
        protected ElleBexIDApi serverAPI = null;

        /// <summary>
        /// The server whose state the callbacks update. It is set only by
        /// newServerAPIForIdentityServer.
        /// </summary>
        protected IdentityServer server;
        /// <summary>
        /// When true, handleError still marks the server unavailable but neither calls backClicked
        /// nor shows an alert. It is false by default.
        /// </summary>
        private bool suppressAlert;

        /// <summary>
        /// Maps the server's state to a display string. An available server shows its own name, and
        /// the unknown state gives an empty string. If no server has been recorded yet, the result
        /// is the same text as for an unavailable server.
        /// </summary>
        public string getServerStateInfoString()
        {
            if (this.server != null)
            {
                switch (server.getState())
                {
                    case IdentityServer.IdentityServerState.ServerStateUnknown:
                        // Unknown and unlisted states both return an empty string, so nothing is
                        // shown for them.
                        return "";
                    case IdentityServer.IdentityServerState.ServerStateAvailable:
                        return this.server.getName();
                    case IdentityServer.IdentityServerState.ServerStateUnavailable:
                        return SecLocString.getString("server_unavailable");
                    case IdentityServer.IdentityServerState.ServerStateNetworkUnavailable:
                        return SecLocString.getString("no_network");
                    case IdentityServer.IdentityServerState.ServerStateInvalidCert:
                        return SecLocString.getString("server_certificate_rejected");
                    default:
                        return "";
                }
                
            } else
            {
                // No server recorded yet, so the text for an unavailable server is shown.
                return SecLocString.getString("server_unavailable");
            }
        }

        /// <summary>
        /// Uses the server stored on the account. The account must not be null.
        /// </summary>
        public ElleBexIDApi newServerAPIForIdentity(MobileAuthAccount identity)
        {
            return newServerAPIForIdentityServer(identity.getServer());
        }

        public ElleBexIDApi newServerAPIForIdentityServer(IdentityServer iserver)
        {
            // Records the server before the API exists, so any result from the new API updates
            // this server's state.
            this.server = iserver;

            return newServerAPIForServer(iserver.getAddress(), iserver.getPort());
        }

        public ElleBexIDApi newServerAPIForServer(String theServer, int port)
        {
            // Stops the previous API's task before the reference to it is overwritten, so only the
            // newest API object is kept.
            if (serverAPI != null)
            {
                serverAPI.stopTask();
            }
            serverAPI = new ElleBexIDApi(theServer, port);
            // Results from the new API arrive in this controller's overridable callbacks.
            serverAPI.setListener(this);
            return serverAPI;
        }

        /// <summary>
        /// Rebuilds the API for the current server and requests its info. The answer arrives in
        /// serverInfoResult, or in handleError on failure. The server must already be set.
        /// </summary>
        public virtual void updateInfoOfServer()
        {
            newServerAPIForIdentityServer(server).getServerInfo();
        }

        /// <summary>
        /// Hook called after the server state changes. The base version only logs.
        /// </summary>
        public virtual void didUpdateServerState()
        {
            Log.write("IdentityServerClientController: didUpdateServerState");
        }

        /// <summary>
        /// Writes the server state mapped from the result code, including for kResultOK, and then
        /// notifies. An alert is shown only when the code is not OK and showAlert is true.
        /// </summary>
        public virtual void handleResultCode(BrariTro.Messages.ResultCodeMsg.ResultCode resultCode, bool showAlert)
        {
            server.setState(ResultCodeMsg.identityServerStateForResultCode(resultCode));
            this.didUpdateServerState();
            if ((resultCode != BrariTro.Messages.ResultCodeMsg.ResultCode.kResultOK) && (showAlert))
            {
                UIHelper.showStandardAlertWithTitle(ElleBexIDMessages.messagesTitleForResultCode(resultCode), ElleBexIDMessages.messageContentForResultCode(resultCode));
            }
        }

        /// <summary>
        /// Clears serverAPI only if the ending API is the current one. An older API that was
        /// stopped and ends late therefore does not drop a newer one.
        /// </summary>
        public virtual void taskEnded(SecPKIServerAPI pkiServerAPI)
        {
            if (this.serverAPI == pkiServerAPI)
            {
                this.serverAPI = null;
            }
        }

        /// <summary>
        /// Any error marks the server unavailable. Subscribers are notified only when the current
        /// task was the server-info request. The alert text comes from the server's new state, not
        /// from the errorTitle and message arguments.
        /// </summary>
        public virtual void handleError(SecPKIServerAPI pkiServerAPI, String errorTitle, String message)
        {
            server.setState(IdentityServer.IdentityServerState.ServerStateUnavailable);
            if (serverAPI != null && serverAPI.getCurrentTask() == ElleBexIDApi.ElleBexIDTask.kElleBexIDTaskGetServerInfo)
            {
                didUpdateServerState();
            }
            if(!suppressAlert)
            {
                string title = ElleBexIDMessages.messagesTitleForStateOfServer(server);
                string content = ElleBexIDMessages.messagesContentForStateOfServer(server);
                // Subclasses navigate back before the alert is shown.
                backClicked();
                UIHelper.showStandardAlertWithTitle(title, content);
            }
        }

        /// <summary>
        /// On kResultOK, marks the server available and copies the name and both versions when info
        /// is present. A null serverInfo leaves the old values in place.
        /// </summary>
        public virtual void serverInfoResult(ElleBexIDApi elleBexIDApi, BrariTro.Messages.ResultCodeMsg.ResultCode resultCode, ServerInfoData serverInfo)
        {
            if (resultCode == BrariTro.Messages.ResultCodeMsg.ResultCode.kResultOK)
            {
                this.server.setState(IdentityServer.IdentityServerState.ServerStateAvailable);
                if(serverInfo != null)
                    {
                        server.setName(serverInfo.getServerName());
                        server.setElleBexerIDVersion(serverInfo.getElleBexIDVersion());
                        server.setSecPKIVersion(serverInfo.getSecPKIVersion());
                    }
            }
            // Runs for both success and failure. On success it overwrites the state again with the
            // value mapped from kResultOK and then notifies subscribers.
            this.handleResultCode(resultCode, true);
        }

        /// <summary>
        /// Only logs the new task state. The task number and old state are ignored.
        /// </summary>
        public virtual void stateChanged(SecPKIServerAPI pkiServerAPI, int task, SecPKIServerAPI.PKITaskState newState, SecPKIServerAPI.PKITaskState oldState)
        {
            Log.write("ISSC stateChanged" + newState);
        }

        /// <summary>
        /// Empty default callbacks. Subclasses override only those their flow uses, as
        /// RegenerateKeypairController does for exchangePublicKeyResult and
        /// authenticationFailedWithResult.
        /// </summary>
        public virtual void readyReceived(ElleBexIDApi elleBexIDApi)
        {
        }

        public virtual void registerIdentityResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode, uint deviceIndex, string restoreCode)
        {
        }

        public virtual void pendingSessionResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode, AuthenticationSession session)
        {
        }

        public virtual void authenticateSessionResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode)
        {
        }

        public virtual void denySessionResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode)
        {
        }

        public virtual void authenticationActionResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode)
        {
        }

        public virtual void personalDataResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode, PersonalUserData thePersonalData)
        {
        }

        public virtual void saveAccountInfoResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode)
        {
        }

        public virtual void exchangePublicKeyResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode)
        {
        }

        public virtual void identityInfoResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode, BrariTro.Model.MobileAuthAccount.ElleBexIDState identityState, DateTime ticketExpiry)
        {
        }

        public virtual void receivedInfoMessage(ElleBexIDApi elleBexIDApi, ServerInfoMessage theInfoMsg)
        {
        }

        public virtual void testUserIDResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode, bool userIDExists, ServerInfoData serverInfo)
        {
        }

        public virtual void privateKeyVerificationResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode)
        {
        }

        public virtual void authenticationFailedWithResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode, int remainingAttempts)
        {
        }

        public virtual void updateDeviceTokenResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode)
        {
        }

        public virtual void frozenIdResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode, string priorityCode)
        {
        }

        public virtual void testRestorationCodeResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode, bool codeCorrect, string restorationTransactionID, string ephRestoreCodeSentToEMailAddr, bool skipEmailOTP)
        {
        }

        public virtual void enableRestorationResult(ElleBexIDApi api, ResultCodeMsg.ResultCode resultCode, string restorationCode)
        {
        }

        public virtual void getRestorationCodeResult(ElleBexIDApi api, ResultCodeMsg.ResultCode resultCode, string restorationCode)
        {
        }

        public virtual void getDevicesOfIdResult(ElleBexIDApi api, ResultCodeMsg.ResultCode resultCode, MobileDevice[] mobileDevices)
        {
        }

        public virtual void deleteMobileDeviceResult(ElleBexIDApi api, ResultCodeMsg.ResultCode resultCode, MobileDevice[] mobileDevices)
        {
        }

        public virtual void getIDsWithOpenPortalSessionsResult(ElleBexIDApi api, ResultCodeMsg.ResultCode resultCode, string[] elleBexIDsWithOpenPortalSessions)
        {
        }

        public virtual void getPortalSessionsResult(ElleBexIDApi api, ResultCodeMsg.ResultCode resultCode, ElleBexIDSession[] sessions)
        {
        }

        public virtual void closePortalSessionResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode)
        {
        }


        /// <summary>
        /// Hook that handleError calls before its alert. The base version does nothing.
        /// </summary>
        public virtual void backClicked()
        {
        }

    }
}

/*
 * Declares the callback contract for an ElleBexIDApi, one method per task result. It extends
 * SecPKIServerAPIListener, so an implementer must also handle taskEnded, handleError and
 * stateChanged. Every callback takes the raising api as its first argument, so one listener can
 * serve several api objects and tell them apart. All callbacks except readyReceived and
 * receivedInfoMessage carry a ResultCodeMsg.ResultCode, with any payload beside it.
 */
using System;
using BrariTro.CoreClasses.ASN._1;
using BrariTro.Messages;
using BrariTro.Model;

namespace BrariTro.Network
{
    /// <summary>
    /// Receives the results of the tasks of an ElleBexIDApi, one callback a task.
    /// </summary>
    public interface ElleBexIDApiListener : SecPKIServerAPIListener
    {
        /// <summary>
        /// Carries no result code or data, only the api that raised it.
        /// </summary>
        void readyReceived(ElleBexIDApi elleBexIDApi);

        void registerIdentityResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode, uint deviceIndex, string restoreCode);

        void pendingSessionResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode, AuthenticationSession session);

        void authenticateSessionResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode);

        void denySessionResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode);

        void personalDataResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode, PersonalUserData thePersonalData);

        void saveAccountInfoResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode);

        void exchangePublicKeyResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode);

        void identityInfoResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode, MobileAuthAccount.ElleBexIDState identityState, DateTime ticketExpiry);

        /// <summary>
        /// Like readyReceived, carries no result code; the server info message is its only payload.
        /// </summary>
        void receivedInfoMessage(ElleBexIDApi elleBexIDApi, ServerInfoMessage theInfoMsg);

        void serverInfoResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode, ServerInfoData serverInfo);

        /// <summary>
        /// Delivers the same ServerInfoData type as serverInfoResult, beside the userIDExists flag.
        /// </summary>
        void testUserIDResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode, bool userIDExists, ServerInfoData serverInfo);

        void privateKeyVerificationResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode);

        void authenticationFailedWithResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode, int remainingAttempts);

        void updateDeviceTokenResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode);

        void frozenIdResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode, string priorityCode);

        /// <summary>
        /// Has the widest payload of these callbacks: a flag, two strings and a second flag beside
        /// the result code.
        /// </summary>
        void testRestorationCodeResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode, bool codeCorrect, string restorationTransactionID, string ephRestoreCodeSentToEMailAddr, bool skipEmailOTP);

        void enableRestorationResult(ElleBexIDApi api, ResultCodeMsg.ResultCode resultCode, string restorationCode);

        void getRestorationCodeResult(ElleBexIDApi api, ResultCodeMsg.ResultCode resultCode, string restorationCode);

        void getDevicesOfIdResult(ElleBexIDApi api, ResultCodeMsg.ResultCode resultCode, MobileDevice[] mobileDevices);

        /// <summary>
        /// Hands back a MobileDevice array, the same payload type as getDevicesOfIdResult, not only
        /// a result code.
        /// </summary>
        void deleteMobileDeviceResult(ElleBexIDApi api, ResultCodeMsg.ResultCode resultCode, MobileDevice[] mobileDevices);

        void getIDsWithOpenPortalSessionsResult(ElleBexIDApi api, ResultCodeMsg.ResultCode resultCode, string[] elleBexIDsWithOpenPortalSessions);

        void getPortalSessionsResult(ElleBexIDApi api, ResultCodeMsg.ResultCode resultCode, ElleBexIDSession[] sessions);

        void closePortalSessionResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode);
    }
}

namespace BrariTro.Messages
{
    /// <summary>
    /// Message type ids and tags of the identity server protocol that the message classes do not
    /// spell out themselves. Each value is defined here once; the stand-in server compiles this file too.
    /// Ids fixed by literals in the message classes: ResultCode 0, CRAMChallenge 1, CRAMResponse 2,
    /// CreateAccount 11, SavePersonalData 21, SaveNewPublicKey 22, VerifyPrivateKey 23,
    /// UpdateDeviceToken 27, GetPendingSession 28, AuthenticateSession 30, DenySession 31.
    /// </summary>
    public class MessageTypes
    {
        /// <summary>
        /// Type ids of the messages the client receives.
        /// </summary>
        public enum MessageTypeID
        {
            kResultCodeMsg = 0,
            kCRAMChallengeMsg = 1,
            kCRAMResponseMsg = 2,
            kFailedAuthenticationResultMsg = 3,
            kFrozenIDResultMsg = 4,
            kRegisterDeviceResultMsg = 12,
            kServerInfoResultMsg = 14,
            kTestUserIDResultMsg = 16,
            kIdentityInfoResultMsg = 18,
            kPersonalDataResultMsg = 20,
            kGetPendingSessionResultMsg = 29,
            kValidateRestorationCodeResultMsg = 41,
            kEnableRestorationResultMsg = 43,
            kGetRestorationCodeResultMsg = 45,
            kGetDevicesOfIdResultMsg = 51,
            kDeleteMobileDeviceResultMsg = 53,
            kGetIDsWithOpenPortalSessionsResultMsg = 61,
            kGetPortalSessionsResultMsg = 63
        }
    }

    public enum MessageType
    {
        GetServerInfoMsg = 13,
        TestUserIDMsg = 15,
        TestUserIDResultMsg = (int)MessageTypes.MessageTypeID.kTestUserIDResultMsg
    }

    public enum ElleBexIDMsgTags
    {
        MSG_GET_IDENTITY_INFORMATION = 17,
        MSG_GET_PERSONAL_DATA = 19,
        MSG_VALIDATE_RESTORATION_CODE = 40,
        MSG_ENABLE_RESTORATION = 42,
        MSG_GET_RESTORATION_CODE = 44,
        MSG_GET_DEVICES = 50,
        MSG_DELETE_DEVICE = 52,
        MSG_GET_IDS_WITH_OPEN_PORTAL_SESSIONS = 60,
        MSG_GET_PORTAL_SESSIONS = 62,
        MSG_CLOSE_PORTAL_SESSION = 64,

        // Tags of the optional fields of a pending session, as in MobileDeviceMessage.ASNTag.
        ELLEBEX_ID_TAG_SHOW_ACCESS_ICONS = 0x69,
        ELLEBEX_ID_TAG_SESSION_MESSAGE = 0x71,
        ELLEBEX_ID_TAG_TRANSACTION_META_INFO = 0x72
    }

    public enum ElleBexIDMessageField
    {
        // The user password field, as CreateAccountMsg sends it (MobileDeviceMessage.ASNTag.kASNTagTestUserPassword).
        passwordString_OPT = 10026
    }
}

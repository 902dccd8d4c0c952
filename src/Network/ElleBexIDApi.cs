/*
 * Client side of a request and reply protocol with an identity server. Each public task method
 * records the running task in the inherited currentTask and currentState fields, builds one
 * request message and sends it through sendMessage. Replies are decoded by createMessage from a
 * type ID and an ASN.1 body, then dispatched by handleMessage to one handler per message type.
 * Most handlers check currentTask, pass the result to the ElleBexIDApiListener given to
 * setListener, and call taskEnded. Because one currentTask is shared, only one task should be
 * outstanding at a time, and a typed reply that arrives while a different task is recorded is
 * usually logged rather than forwarded. The key set with setPrivateKey signs the public key during
 * registration and answers challenge-response requests from the server.
 */
using System;
using System.Linq;
using BrariTro.Model;
using BrariTro.Messages;
using BrariTro.CoreClasses;
using BrariTro.CoreClasses.SecPKIServer;
using BrariTro.CoreClasses.ASN._1;
using BrariTro.CoreClasses.Cryptography;
using BrariTro.CoreClasses.Cryptography.CryptoLib;
using BrariTro.Messages.ChallengeResponse;
using BrariTro.Messages.CreateIdentity;
using BrariTro.Messages.IdentityInformation;
using BrariTro.Messages.IdentityInformation.ServerInfomation;
using BrariTro.Messages.Authentication;
using BrariTro.Messages.Restoration;
using BrariTro.Messages.RemoteLogout;
using System.Reflection;
using System.Threading;

namespace BrariTro.Network
{
    /// <summary>
    /// Inherits from SecPKIServerAPI the members currentTask, currentState, useFallbackServer,
    /// sendMessageAsync, taskEnded and setPKIListener, which are used here but not declared here.
    /// This class adds the task set, request builders, the reply factory and the routing of replies
    /// to the listener.
    /// </summary>
    public class ElleBexIDApi : SecPKIServerAPI
    { 
        // All the tasks that the api can process
        public enum ElleBexIDTask
        {
            /// <summary>
            /// Members take consecutive values from 0. Task starters store them as ints in the
            /// inherited currentTask, and handlers cast that int back to choose a branch, so both
            /// sides must use the same enum.
            /// </summary>
            kElleBexIDTaskNone = 0,
            kElleBexIDTaskRegisterIdentity,
            kElleBexIDTaskGetPersonalData,
            kElleBexIDTaskSavePersonalData,
            kElleBexIDTaskExchangePublicKey,
            kElleBexIDTaskGetIdentityInfo,
            kElleBexIDTaskGetServerInfo,
            kElleBexIDTaskTestUserID,
            kElleBexIDTaskVerifyPrivateKey,
            kElleBexIDTaskUpdateDeviceToken,
            kElleBexIDTaskGetPendingSession,
            kElleBexIDTaskAuthenticateSession,
            kElleBexIDTaskSuspendSession,
            kElleBexIDTaskRestorationValidation,
            kElleBexIDTaskEnableRestoration,
            kElleBexIDTaskGetRestorationCode,
            kElleBexIDTaskGetDevicesOfId,
            kElleBexIDTaskDeleteMobileDevice,
            kElleBexIDTaskGetIDsWithOpenPortalSessions,
            kElleBexIDTaskGetPortalSession,
            kElleBexIDTaskClosePortalSession
        };

        /// <summary>
        /// Every handler calls into this listener without a null check. setListener must therefore
        /// run before any reply is handled, or the first callback throws a NullReferenceException.
        /// </summary>
        private ElleBexIDApiListener apidelegate;
        /// <summary>
        /// Signing key for registerIdentity and for answers to CRAM challenges, set only through
        /// setPrivateKey. exchangePublicKey signs with its own newPrivateKey argument instead and
        /// does not change this field.
        /// </summary>
        private SecPrivateKeyRSA privateKey;
        /// <summary>
        /// Overwritten by each ResultCodeMsg, FailedAuthenticationResultMsg and
        /// GetPendingSessionResultMsg that is handled, so it holds the text of the most recent of
        /// these replies.
        /// </summary>
        private String serverMessage;
        /// <summary>
        /// Only handleResultCodeMsg updates this field. After a failed-authentication or
        /// pending-session reply it can therefore describe an earlier ResultCodeMsg than the one
        /// serverMessage now comes from.
        /// </summary>
        private ResultCodeMsg.ServerMessageType serverMessageType;

        //      The password derivation (kdf) must be the same for the mobile and the server
        //      and can have different values for activation/create identity and authentication
        //      lengths/values are set here to PKCS5 v2.1 PBKDF2 Algorithm official recommendations:
        //      a) salt = 16 bytes and random (see Cryptography.generateRandom())
        //      b) recommended iteration count (when unknown) = 2048 8192
        //      c) recommended derived key length = 32 bytes
        public const int kPKDF2PasswordDerivationSaltLength = 16;
        public const int kPKDF2PasswordDerivationIterationCount = 2048;
        public const int kPKDF2PasswordDerivationDerivedKeyLength = 32;

        /// <summary>
        /// Numeric identifier for the parameter set given by the three constants above: a 16-byte
        /// salt, 2048 iterations and a 32-byte derived key.
        /// </summary>
        public const Int32 PBKDF2_HMAC_SHA256_SALT_16_ITER_2048_DKLEN_32 = 1;

        public String getServerMessage()
        {
            // Returns null until a handler or setServerMessage has stored a value, because the
            // field starts with the default for a reference type.
            return this.serverMessage;
        }

        public void setServerMessage(String serverMessage)
        {
            // Lets callers replace or clear the stored text. The next ResultCodeMsg,
            // failed-authentication or pending-session reply overwrites it again.
            this.serverMessage = serverMessage;
        }

        public ResultCodeMsg.ServerMessageType getServerMessageType()
        {
            // Holds whatever the last handled ResultCodeMsg reported. Other reply types leave it
            // unchanged.
            return serverMessageType;
        }

        public void setListener(ElleBexIDApiListener listener)
        {
            // The same object is also registered with the base class through setPKIListener, so
            // both layers call back into one listener. Call this before starting any task.
            this.apidelegate = listener;
            base.setPKIListener(listener);
        }

        //========================================================================================
        // Constructors for api object
        //========================================================================================
        public ElleBexIDApi(MobileAuthAccount identity) : base(identity.getHostAddress(), identity.getPortNumber())
        {
            // The base constructor receives the host and port stored in the account. The user ID
            // is used only in this log line.
            Log.write("ElleBexIDApi : created for identity " + identity.getUserID() + " on " + identity.getHostAddress() + ":" + identity.getPortNumber());
        }

        public ElleBexIDApi(string serverAddress, Int32 port) : base(serverAddress, port)
        {
            // Used when the server address and port are known directly rather than read from an
            // account, for example for getServerInfo or testUserID, which need no account.
            Log.write("ElleBexIDApi : created for " + serverAddress + ":" + port);
        }

        //========================================================================================
        // Methods for messaging
        //========================================================================================
        // ElleBexIDApi also handles messages via sendMessage
        // It is the only method that clients should use to send a message
        public void sendMessage(MobileDeviceMessage message)
        {
            // Logs both the numeric type ID and its enum name. An ID that has no enum member
            // prints as the bare number.
            Log.write("ElleBexIDApi sendMessage : TypeID: " + message.getTypeID() + " " + (MessageTypes.MessageTypeID)message.getTypeID());
            // Nothing is returned to the caller. Any reply is handled later by handleMessage and
            // reaches the caller only as a listener callback.
            sendMessageAsync(message);
        }

        //========================================================================================
        // Methods that can initiate tasks... send a message to start a task on the server
        //========================================================================================
        public void registerIdentity(MobileAuthAccount identity, Byte[] publicKey, 
            Byte[] theDeviceToken, string restorationTransactionID, string ephRestoreCodeSentToEMailAddr,
            String deviceName, String userPassword, String email)
        {
            // Registration is the only task starter that resets the inherited useFallbackServer
            // flag. The other task starters leave it as they find it.
            this.useFallbackServer = false;

            // Set api state
            this.currentTask = (int)ElleBexIDTask.kElleBexIDTaskRegisterIdentity;
            this.currentState = PKITaskState.kTaskStateTaskStarted;

            // Generate sign of public key for proof of possession of the corresponding private key
            Byte[] publicKeySign = null;
            try
            {
                // The key bytes are signed with the stored privateKey, so setPrivateKey must first
                // supply the key that matches publicKey. If signing throws, the exception is only
                // logged, publicKeySign stays null, and the message is still built and sent.
                publicKeySign = Cryptography.signSHA256HashedData((Byte[])publicKey, this.privateKey);
            }
            catch (Exception)
            {
                Log.write("ElleBexIDApi : registerIdentity : SecExceptionCommunication");
            }

            // Initialize data to write registration form
            PersonalUserData userData = new PersonalUserData();

            // Create message
            Int32 deviceType = 4; // MobileDeviceType: Desktop Win = 4
            // Registration always sends a freshly constructed PersonalUserData, so no personal
            // fields come from the caller. The password, device name and restoration values pass
            // straight into the message.
            CreateAccountMsg cMsg = new CreateAccountMsg(identity.getUserID(), userPassword, identity.getKeyID(), userData, publicKey, publicKeySign, restorationTransactionID, ephRestoreCodeSentToEMailAddr, deviceName, deviceType);

            // The token is optional. A null token leaves the message's token unset instead of
            // clearing it.
            if (theDeviceToken != null)
            {
                cMsg.setDeviceToken((Byte[])theDeviceToken);
            }

            // set email for restoration
            if (email != null)
            {
                // When email is null, neither the address nor the restore flag is set, so the
                // message keeps its own defaults for both.
                cMsg.setEmailAddress(email);

                if (ephRestoreCodeSentToEMailAddr == null)
                {
                    cMsg.setActivateRestore(true);  // restoration requested, enable it now
                }
                else
                {
                    cMsg.setActivateRestore(false); // restoration in progress, restore protocol will enable it if success
                }
            }

            // Adds the app build number, UI language, OS type and OS version just before sending;
            // setMetaDataForMsgsThatCanBeBlocked describes each value.
            setMetaDataForMsgsThatCanBeBlocked(cMsg);

            // Send message
            this.sendMessage(cMsg);
        }

        public void getPendingSessionForIdentity(MobileAuthAccount identity)
        {
            // Set api state
            this.currentTask = (int) ElleBexIDTask.kElleBexIDTaskGetPendingSession;
            this.currentState = PKITaskState.kTaskStateTaskStarted;
            
            // The requester is identified by user ID, key ID and this device's index on the
            // account; the same triple appears in most account-bound requests below.
            GetPendingSessionMsg message = new GetPendingSessionMsg(identity.getUserID(), identity.getKeyID(), identity.getDeviceIndex());
            
            setMetaDataForMsgsThatCanBeBlocked(message);

            // Send message
            this.sendMessage(message);
        }

        /// <summary>
        /// Takes a session ID such as the one handlePendingSessionResultMsg places in the
        /// AuthenticationSession it passes to the listener. createMessage has no dedicated reply
        /// type for this task, so the outcome arrives as a ResultCodeMsg and goes to
        /// authenticateSessionResult.
        /// </summary>
        public void authenticatePendingSession(Int64 sessionId, MobileAuthAccount identity)
        {
            // Set api state
            this.currentTask = (int) ElleBexIDTask.kElleBexIDTaskAuthenticateSession;
            this.currentState = PKITaskState.kTaskStateTaskStarted;
           
            // Create message
            AuthenticateSessionMsg message = new AuthenticateSessionMsg(identity.getUserID(), identity.getKeyID(), identity.getDeviceIndex(), sessionId);
            
            setMetaDataForMsgsThatCanBeBlocked(message);

            // Send message
            sendMessage(message);
        }

        /// <summary>
        /// Recorded as the suspend-session task, so a ResultCodeMsg reply goes to
        /// denySessionResult. Unlike authenticatePendingSession, this request carries no app
        /// metadata, and its constructor takes sessionId before the device index.
        /// </summary>
        public void denyPendingSession(Int64 sessionId, MobileAuthAccount identity)
        {
            this.currentTask = (int) ElleBexIDTask.kElleBexIDTaskSuspendSession;
            this.currentState = PKITaskState.kTaskStateTaskStarted;

            // Create message
            DenySessionMsg message = new DenySessionMsg(identity.getUserID(), identity.getKeyID(), sessionId, identity.getDeviceIndex());

            // Send message
            this.sendMessage(message);
        }

        /// <summary>
        /// The reply is either a PersonalDataResultMsg carrying the data or a bare ResultCodeMsg,
        /// which reaches personalDataResult with null data.
        /// </summary>
        public void getUserDataForIdentity(MobileAuthAccount identity)
        {
            // Set api state
            this.currentTask = (int) ElleBexIDTask.kElleBexIDTaskGetPersonalData;
            this.currentState = PKITaskState.kTaskStateTaskStarted;

            GetPersonalDataMsg message = new GetPersonalDataMsg(identity.getUserID(), identity.getKeyID(), identity.getDeviceIndex());

            setMetaDataForMsgsThatCanBeBlocked(message);

            // Send message
            this.sendMessage(message);
        }

        /// <summary>
        /// No app metadata is added. createMessage has no dedicated reply type for this task, so
        /// its outcome reaches saveAccountInfoResult through handleResultCodeMsg.
        /// </summary>
        public void saveUserData(PersonalUserData userData, MobileAuthAccount identity)
        {
            // Set api state
            this.currentTask = (int) ElleBexIDTask.kElleBexIDTaskSavePersonalData;
            this.currentState = PKITaskState.kTaskStateTaskStarted;

            // Create message
            SavePersonalDataMsg message = new SavePersonalDataMsg(userData, identity.getUserID(), identity.getKeyID(), identity.getDeviceIndex());

            // Send message
            this.sendMessage(message);
        }

        /// <summary>
        /// Announces a new key pair. The new public key is signed with newPrivateKey rather than
        /// the stored privateKey, while the message carries the account's current key ID next to
        /// newKeyID. The stored privateKey is not replaced here; call setPrivateKey later if
        /// challenges should be answered with the new key.
        /// </summary>
        public void exchangePublicKey(Byte[] newPublicKeyData, SecPrivateKeyRSA newPrivateKey, int newKeyID, MobileAuthAccount identity, Byte[] theDeviceToken)
        {
            // Set api state
            this.currentTask = (int) ElleBexIDTask.kElleBexIDTaskExchangePublicKey;
            this.currentState = PKITaskState.kTaskStateTaskStarted;

            // Generate sign of public key for proof of possession of the corresponding private key
            Byte[] publicKeySign = null;
            try
            {
                publicKeySign = Cryptography.signSHA256HashedData((Byte[])newPublicKeyData, newPrivateKey);
            }
            catch (Exception e)
            {
                // On failure publicKeySign stays null and the request is still sent without a
                // signature.
                Log.write("ElleBexIDApi exchangePublicKey: " + e);
            }

            // Create new public key message
            SaveNewPublicKeyMsg message = new SaveNewPublicKeyMsg(identity.getUserID(), identity.getKeyID(), (Byte[])newPublicKeyData, publicKeySign, newKeyID, identity.getDeviceIndex());

            // Set device token in message if it's valid
            if (theDeviceToken != null)
            {
                message.setDeviceToken((Byte[])theDeviceToken);
            }

            setMetaDataForMsgsThatCanBeBlocked(message);

            // Send message
            this.sendMessage(message);
        }

        /// <summary>
        /// No app metadata is added. A typed IdentityInfoResultMsg supplies state and ticket
        /// expiry; a bare ResultCodeMsg makes handleResultCodeMsg derive the state from the code.
        /// </summary>
        public void getInfoForIdentity(MobileAuthAccount identity)
        {
            // Set api state
            this.currentTask = (int) ElleBexIDTask.kElleBexIDTaskGetIdentityInfo;
            this.currentState = PKITaskState.kTaskStateTaskStarted;

            // Create message
            GetIdentityInfoMsg message = new GetIdentityInfoMsg(identity.getUserID(), identity.getKeyID());

            // Send message
            this.sendMessage(message);
        }

        /// <summary>
        /// Needs no account. A reply that carries an info message also produces a
        /// receivedInfoMessage callback in handleServerInfoResultMsg.
        /// </summary>
        public void getServerInfo()
        {
            // Set api state
            this.currentTask = (int) ElleBexIDTask.kElleBexIDTaskGetServerInfo;
            this.currentState = PKITaskState.kTaskStateTaskStarted;

            // Create message
            GetServerInfoMsg message = new GetServerInfoMsg();

            setMetaDataForMsgsThatCanBeBlocked(message);

            // Send message
            this.sendMessage(message);
        }

        // Overload which makes password null
        public void testUserID(String userID)
        {
            testUserID(userID, null);
        }

        /// <summary>
        /// The answer comes through testUserIDResult. A TestUserIDResultMsg supplies the existence
        /// flag and server info, while a bare ResultCodeMsg reports existence as true only for
        /// kResultOK.
        /// </summary>
        public void testUserID(String userID, String password)
        {
            // Set api state
            this.currentTask = (int)ElleBexIDTask.kElleBexIDTaskTestUserID;
            this.currentState = PKITaskState.kTaskStateTaskStarted;

            // Create message
            TestUserIDMsg message = new TestUserIDMsg(userID, password);

            setMetaDataForMsgsThatCanBeBlocked(message);

            // Send message
            this.sendMessage(message);
        }

        /// Validates the given codo
        ///
        /// @param restorationCode The received restoration code
        /// @param userID The belonging userID

        public void validateRestorationCode(String restorationCode, String userID)
        {
            // No app metadata is added. A typed reply reaches testRestorationCodeResult with a
            // success flag, transaction ID and skip flag; a bare ResultCodeMsg reports false and a
            // null transaction ID but still passes the e-mail address.
            this.currentTask = (int)ElleBexIDTask.kElleBexIDTaskRestorationValidation;
            this.currentState = PKITaskState.kTaskStateTaskStarted;
            
            // Create message
            ValidateRestorationCodeMsg message = new ValidateRestorationCodeMsg(restorationCode, userID);
            
            // Send message
            this.sendMessage(message);
        }

        /// Requests the server to verify the idendity's private key, to ensure it's still valid.
        /// If diese creates an ResultCode SecExceptionPrivateKeyIdInvalid which needs to be handled accordingly
        public void verifyPrivateKeyOfIdentity(MobileAuthAccount identity)
        {
            // createMessage has no dedicated reply type for this check, so the outcome reaches
            // privateKeyVerificationResult through handleResultCodeMsg.
            currentTask = (int)ElleBexIDTask.kElleBexIDTaskVerifyPrivateKey;
            currentState = PKITaskState.kTaskStateTaskStarted;
            
            VerifyPrivateKeyMsg message = new VerifyPrivateKeyMsg(identity.getUserID(), identity.getKeyID(), identity.getDeviceIndex());
            
            setMetaDataForMsgsThatCanBeBlocked(message);

            sendMessage(message);
        }
        
        public void updateDeviceToken(Byte[] deviceToken)
        {
            currentTask = (int)ElleBexIDTask.kElleBexIDTaskUpdateDeviceToken;
            currentState = PKITaskState.kTaskStateTaskStarted;
            
            // The message carries only the token, with no user ID, key ID or app metadata.
            UpdateDeviceTokenMsg message = new UpdateDeviceTokenMsg(deviceToken);
            
            sendMessage(message);
        }
        
        //========================================================================================
        // Methods that handle responses from connection delegate
        //========================================================================================
        public void handleResultCodeMsg(ResultCodeMsg resultCodeMsg)
        {
            // Server text and type are stored before any branch, so the ready signal and unmatched
            // tasks also update them.
            serverMessage = resultCodeMsg.getServerMessage();
            this.serverMessageType = resultCodeMsg.getServerMessageType();

            Log.write("ElleBexIDApi handleResultCodeMsg: " + resultCodeMsg.getResultCode().ToString());

            ResultCodeMsg.ResultCode results = resultCodeMsg.getResultCode();

            // kResultReady is handled outside the task table. It calls readyReceived and returns
            // without taskEnded, so the recorded task stays active and its real reply can still be
            // routed.
            if (results.Equals(ResultCodeMsg.ResultCode.kResultReady))
            {
                apidelegate.readyReceived(this);
                return;
            }

            // Every other code is routed by the recorded task. Because a bare result code has no
            // payload, the extra arguments are placeholders: null data, 0 for the device index and
            // DateTime.MinValue for the expiry.
            switch ((ElleBexIDTask)this.currentTask)
            {
                case ElleBexIDTask.kElleBexIDTaskRegisterIdentity :
                    apidelegate.registerIdentityResult(this, resultCodeMsg.getResultCode(), 0, null);
                    this.taskEnded();
                    break;
                case ElleBexIDTask.kElleBexIDTaskGetPendingSession :
                    apidelegate.pendingSessionResult(this, resultCodeMsg.getResultCode(),null);
                    taskEnded();
                    break;
                case ElleBexIDTask.kElleBexIDTaskAuthenticateSession :
                    apidelegate.authenticateSessionResult(this, resultCodeMsg.getResultCode());
                    this.taskEnded();
                    break;
                case ElleBexIDTask.kElleBexIDTaskSuspendSession :
                    apidelegate.denySessionResult(this, resultCodeMsg.getResultCode());
                    this.taskEnded();
                    break;
                case ElleBexIDTask.kElleBexIDTaskGetPersonalData :
                    apidelegate.personalDataResult(this, resultCodeMsg.getResultCode(), null);
                    this.taskEnded();
                    break;
                case ElleBexIDTask.kElleBexIDTaskSavePersonalData :
                    apidelegate.saveAccountInfoResult(this, resultCodeMsg.getResultCode());
                    this.taskEnded();
                    break;
                case ElleBexIDTask.kElleBexIDTaskExchangePublicKey :
                    apidelegate.exchangePublicKeyResult(this, resultCodeMsg.getResultCode());
                    this.taskEnded();
                    break;
                case ElleBexIDTask.kElleBexIDTaskTestUserID :
                    // Existence is inferred from the code alone: kResultOK gives true and any
                    // other code gives false, with no server info.
                    apidelegate.testUserIDResult(this, resultCodeMsg.getResultCode(), resultCodeMsg.getResultCode() == ResultCodeMsg.ResultCode.kResultOK, null);
                    this.taskEnded();
                    break;
                case ElleBexIDTask.kElleBexIDTaskVerifyPrivateKey :
                    apidelegate.privateKeyVerificationResult(this, resultCodeMsg.getResultCode());
                    this.taskEnded();
                    break;
                case ElleBexIDTask.kElleBexIDTaskGetIdentityInfo :
                    // The identity state comes from ResultCodeMsg.identityStateForResultCode
                    // applied to the result code, not from fields of the message.
                    apidelegate.identityInfoResult(this, resultCodeMsg.getResultCode(), ResultCodeMsg.identityStateForResultCode(resultCodeMsg.getResultCode()), DateTime.MinValue);
                    this.taskEnded();
                    break;
                case ElleBexIDTask.kElleBexIDTaskGetServerInfo:
                    apidelegate.serverInfoResult(this, resultCodeMsg.getResultCode(), null);
                    this.taskEnded();
                    break;
                case ElleBexIDTask.kElleBexIDTaskUpdateDeviceToken :
                    apidelegate.updateDeviceTokenResult(this, resultCodeMsg.getResultCode());
                    this.taskEnded();
                    break;
                case ElleBexIDTask.kElleBexIDTaskGetPortalSession:
                    apidelegate.getPortalSessionsResult(this, resultCodeMsg.getResultCode(), null);
                    taskEnded();
                    break;
                case ElleBexIDTask.kElleBexIDTaskGetIDsWithOpenPortalSessions:
                    apidelegate.getIDsWithOpenPortalSessionsResult(this, resultCodeMsg.getResultCode(), null);
                    taskEnded();
                    break;
                case ElleBexIDTask.kElleBexIDTaskClosePortalSession:
                    apidelegate.closePortalSessionResult(this, resultCodeMsg.getResultCode());
                    taskEnded();
                    break;
                case ElleBexIDTask.kElleBexIDTaskGetRestorationCode:
                    apidelegate.getRestorationCodeResult(this, resultCodeMsg.getResultCode(),null);
                    taskEnded();
                    break;
                case ElleBexIDTask.kElleBexIDTaskEnableRestoration:
                    apidelegate.enableRestorationResult(this, resultCodeMsg.getResultCode(),null);
                    taskEnded();
                    break;
                case ElleBexIDTask.kElleBexIDTaskGetDevicesOfId:
                    apidelegate.getDevicesOfIdResult(this, resultCodeMsg.getResultCode(), null);
                    taskEnded();
                    break;
                case ElleBexIDTask.kElleBexIDTaskDeleteMobileDevice:
                    apidelegate.deleteMobileDeviceResult(this, resultCodeMsg.getResultCode(), null);
                    taskEnded();
                    break;
                case ElleBexIDTask.kElleBexIDTaskRestorationValidation:
                    // The success flag is passed as false whatever the code, with no transaction
                    // ID and false for the skip flag. Only the e-mail address is read from the
                    // message.
                    apidelegate.testRestorationCodeResult(this, 
                        resultCodeMsg.getResultCode(), 
                        false,
                        null, // restorationTransactionID
                        resultCodeMsg.getEmailAddress(), 
                        false
                        );
                    taskEnded();
                    break;
                default:
                    // Unmatched tasks, including kElleBexIDTaskNone, are logged here and taskEnded
                    // is not called.
                    Log.write("ElleBexIDApi : handleResultCodeMsg: Unknown current task: ." + this.currentTask);
                    break;
            }
        }
        /// <summary>
        /// Answers a server challenge, whatever task is recorded. The challenge bytes are signed
        /// with the stored privateKey, and the signature is returned together with the challenge's
        /// crTaskId.
        /// </summary>
        public void handleCRAMChallengeMsg(CRAMChallengeMsg challengeMsg)
        {
            // Respond to CRAM challenge
            if (this.privateKey != null)
            {
                try
                {
                    Byte[] response = Cryptography.signSHA256HashedData(challengeMsg.getChallenge(), this.privateKey);
                    
                    CRAMResponseMsg cresMsg = new CRAMResponseMsg(challengeMsg.getCrTaskId(), response);

                    sendMessage(cresMsg);
                }
                catch (Exception e)
                {
                    Log.write("ElleBexIDApi : handleCRAMChallengeMsg: " + e);
                    // A signing failure falls back to the same kResultAnonymousIdentity reply as a
                    // missing key, so each challenge gets exactly one message back.
                    ResultCodeMsg randomMsg = new ResultCodeMsg(ResultCodeMsg.ResultCode.kResultAnonymousIdentity);
                    sendMessage(randomMsg);
                }
            }
            else
            {
                Log.write("ElleBexIDApi : handleCRAMChallengeMsg: No private key for chalenge response authentication");
                ResultCodeMsg randomMsg = new ResultCodeMsg(ResultCodeMsg.ResultCode.kResultAnonymousIdentity);
                sendMessage(randomMsg);
            }

            // The state becomes challenge-response-sent in both branches, while currentTask stays
            // unchanged. The next reply is therefore still routed to the task that led to the
            // challenge.
            this.currentState = PKITaskState.kTaskStateChallengeResponseSent;
        }
        /// <summary>
        /// Not checked against currentTask: whatever task is recorded, the listener gets the code
        /// and the remaining attempt count, and the task ends. serverMessageType keeps the value
        /// set by the last ResultCodeMsg.
        /// </summary>
        public void handleFailedAuthenticationResultMsg(FailedAuthenticationResultMsg resultMsg)
        {
            serverMessage = resultMsg.getServerMessage();
            apidelegate.authenticationFailedWithResult(this, resultMsg.getResultCode(), resultMsg.getRemainingAttempts());
            this.taskEnded();
        }

        /// <summary>
        /// Also not checked against currentTask. It passes the priority code from the message and
        /// ends whichever task is recorded.
        /// </summary>
        public void handleFrozenIDResultMsg(FrozenIDResultMsg resultMsg)
        {
            apidelegate.frozenIdResult(this, resultMsg.getResultCode(), resultMsg.getPriorityCode());
            this.taskEnded();
        }

        public void handlePersonalDataResultMsg(PersonalDataResultMsg personalDataResultMsg)
        {         
            // Call delegate's callback method passing the user data, result code and error if any
            switch ((ElleBexIDTask)this.currentTask)
            {
                case ElleBexIDTask.kElleBexIDTaskGetPersonalData :
                    apidelegate.personalDataResult(this, personalDataResultMsg.getResultCode(), personalDataResultMsg.getUserData());
                    break;
                default:
                    Log.write("ElleBexIDApi : handlePersonalDataResultMsg: Unknown current task: " + this.currentTask);                    break;
            }

            this.taskEnded();
        }
        public void handleServerInfoResultMsg(ServerInfoResultMsg serverInfoResultMsg)
        {
            // Call delegate's callback method passing the user data, result code and error if any
            switch ((ElleBexIDTask)currentTask)
            {
                case ElleBexIDTask.kElleBexIDTaskGetServerInfo:
                    ServerInfoData serverInfoData = serverInfoResultMsg.getServerInfo();
                    // The result callback comes first, with the full data. A second callback,
                    // receivedInfoMessage, follows only when the data carries an info message,
                    // which is labelled with the server name.
                    apidelegate.serverInfoResult(this, serverInfoResultMsg.getResultCode(), serverInfoData);
                    
                    if (serverInfoData != null && serverInfoData.getServerInfoMessage() != null)
                    {
                        ServerInfoMessage serverInfoMessage = new ServerInfoMessage(serverInfoData.getServerInfoMessage(),serverInfoData.getServerName(), this);
                        apidelegate.receivedInfoMessage(this, serverInfoMessage);
                    }
                    break;
                default:
                    Log.write("ElleBexIDApi : handleServerInfoResultMsg: Unknown current task: " + this.currentTask);
                    break;
            }
            this.taskEnded();
        }

        /// This method will first be called with a none-challened version of the info message.
        /// If we are unsuccessful getting a challenged version of the infomessage this none-challened version will be used.
        /// If we get the challenged version after we got the unchallenged version then the unchallenged info messge will be
        /// overwritten with the challengend info messagse

        public void handleIdentityInfoResultMsg(IdentityInfoResultMsg identityInfoResultMsg)
        {
            // Call delegate's callback method passing the user data, result code and error if any
            switch ((ElleBexIDTask)currentTask)
            {
                case ElleBexIDTask.kElleBexIDTaskGetIdentityInfo:
                    // The real ticket expiry from the message is passed here, where the
                    // ResultCodeMsg path passes DateTime.MinValue.
                    apidelegate.identityInfoResult(this, identityInfoResultMsg.getResultCode(), identityInfoResultMsg.getIdentityState(), identityInfoResultMsg.getTicketExpiry());
                    
                    // One reply can produce up to two receivedInfoMessage callbacks: an identity
                    // message built with the user ID, then a server-wide message built without it.
                    if (identityInfoResultMsg.getIdentityInfoMessage() != null)
                    {
                        // Create a unchallenged version of the InfoMessage
                        // This Message is only created if the Identity already known by this Mobile. So da have creditals to challend this message at the server
                        // So to be sure to see a info message even when the chellendge is unsucessfull we create a unchallend version of the message
                        ServerInfoMessage serverInfoMessage = new ServerInfoMessage(identityInfoResultMsg.getIdentityInfoMessage(),identityInfoResultMsg.getUserID(), identityInfoResultMsg.getServerInfo(), this);
                        apidelegate.receivedInfoMessage(this, serverInfoMessage);
                    }
                    
                    if (identityInfoResultMsg.getServerInfoMessage() != null) {
                        // This constructor call takes no user ID, so the resulting message is not
                        // tied to an identity.
                        ServerInfoMessage serverInfoMessage = new ServerInfoMessage(identityInfoResultMsg.getServerInfoMessage(), identityInfoResultMsg.getServerInfo(), this);
                        apidelegate.receivedInfoMessage(this, serverInfoMessage);
                    }
                    break;
                default:
                    Log.write("ElleBexIDApi : handleIdentityInfoResultMsg: Unknown current task: " + this.currentTask);
                    break;
            }

            this.taskEnded();
        }

        public void handleCreateAccountResultMsg(CreateAccountResultMsg createAccountResultMsg)
        {
            // Call delegate's callback method passing the user data, result code and error if any
            switch ((ElleBexIDTask)this.currentTask)
            {
                case ElleBexIDTask.kElleBexIDTaskRegisterIdentity :
                    // A typed reply supplies the device index and the restore code from the
                    // message. The ResultCodeMsg path passes 0 and null for these.
                    apidelegate.registerIdentityResult(this, createAccountResultMsg.getResultCode(), createAccountResultMsg.getDeviceIndex(), createAccountResultMsg.getRestoreCode());
                    break;
                default:
                    Log.write("ElleBexIDApi : handleCreateAccountResultMsg: Unknown current task: " + this.currentTask);
                    break;
            }

            this.taskEnded();
        }

        public void handleTestUserIDResultMsg(TestUserIDResultMsg message)
        {
            // Compares the raw int rather than the enum. This matches the case label because the
            // task starter stored the same cast value.
            int task = this.currentTask;
            switch (task)
            {
                case (int)ElleBexIDTask.kElleBexIDTaskTestUserID :
                    ServerInfoData serverInfo = message.getServerInfo();
                    // Here the existence flag comes from the message itself, not from the result
                    // code as in handleResultCodeMsg.
                    apidelegate.testUserIDResult(this, message.getResultCode(), message.userIDExists(), serverInfo);
                    
                    if (serverInfo != null && serverInfo.getServerInfoMessage() != null)
                    {
                        ServerInfoMessage serverInfoMessage = new ServerInfoMessage(serverInfo.getServerInfoMessage(), serverInfo.getServerName(), this);
                        apidelegate.receivedInfoMessage(this, serverInfoMessage);
                    }
                    break;
                default:
                    Log.write("ElleBexIDApi : handleTestUserIDResultMsg: Unknown current task: " + this.currentTask);
                    break;
            }

            this.taskEnded();
        }
        public void handlePendingSessionResultMsg(GetPendingSessionResultMsg message)
        {
            // Stored before the task check, so the server text is kept even when the reply is then
            // logged and dropped.
            this.serverMessage = message.getServerMessage();

            switch ((ElleBexIDTask)this.currentTask)
            {
                case ElleBexIDTask.kElleBexIDTaskGetPendingSession :
                    // Collects the reply's session ID, PNG icon data, server name, address and
                    // trust, the icon display flag and the transaction texts into one object for
                    // the listener. Its session ID is the value that authenticatePendingSession or
                    // denyPendingSession take.
                    AuthenticationSession session = new AuthenticationSession();
                    
                    session.setSessionID(message.getSessionID());
                    session.setPassIcon(message.getPassIconPngData());
                    session.setOtherIcon1(message.getOtherIcon1PngData());
                    session.setOtherIcon2(message.getOtherIcon2PngData());
                    session.setOtherIcon3(message.getOtherIcon3PngData());
                    session.setServerName(message.getServerName());
                    session.setServerAddress(message.getServerAddress());
                    session.setServerTrust(message.getServerTrust());
                    session.setShowAccessPassIcons(message.isShowAccessPassIcons());
                    session.setTransactionMetaInfo(message.getTransactionMetaInfo());
                    session.setTransactionMsg(message.getTransactionMsg());

                    apidelegate.pendingSessionResult(this, message.getResultCode(), session);
                    break;
                default:
                    Log.write("ElleBexIDApi : handlePendingSessionResultMsg: Unknown current task: " + this.currentTask);
                    break;
            }
            taskEnded();
        }
    
    public void handleRestorationValidationResultMsg(ValidateRestorationCodeResultMsg message)
    {
        // Not checked against currentTask. Success is true only for kResultOK, and the transaction
        // ID, the emailed code and the skip flag come from the message; compare the ResultCodeMsg
        // path, which reports false and null.
        apidelegate.testRestorationCodeResult(this, 
            message.getResultCode(), 
            message.getResultCode() == ResultCodeMsg.ResultCode.kResultOK, 
            message.getRestorationTransactionId(),
            message.getEphRestoreCodeSentToEMailAddr(), 
            message.isSkipEmailOTP()
        );
    }

    public void handleEnableRestorationResultMsg(EnableRestorationResultMsg message)
    {
        // Not checked against currentTask. It passes the restoration code carried by the reply.
        apidelegate.enableRestorationResult(this, 
            message.getResultCode(), 
            message.getRestorationCode()
        );
    }
    
    //========================================================================================
    // Basic message handling
    //========================================================================================
    // implementation aware message creation factory
    public override MobileDeviceMessage createMessage(Int32 typeID, Int32 version, ASNSequenceOrSet msgBody)
    {
        // Receives the decoded type ID, version and ASN.1 body, picks the message class for that
        // ID, and attaches the body to the new instance.
        MobileDeviceMessage ret = null;
        // A version other than 1 is only logged. Decoding continues, and the version is passed on
        // to the message constructor.
        if (version != 1)
        {
            Log.write("ElleBexIDApi : createMessage:  Unsupported message version: " + version);
        }
        
        switch ((MessageTypes.MessageTypeID) typeID)
        {
            case MessageTypes.MessageTypeID.kResultCodeMsg :
                ret = new ResultCodeMsg(typeID, version);
                break;
            case MessageTypes.MessageTypeID.kCRAMChallengeMsg :
                ret = new CRAMChallengeMsg(typeID, version);
                break;
            case MessageTypes.MessageTypeID.kCRAMResponseMsg :
                ret = new CRAMResponseMsg(typeID, version);
                break;
            case MessageTypes.MessageTypeID.kGetPendingSessionResultMsg :
                ret = new GetPendingSessionResultMsg(typeID, version);
                break;
            case MessageTypes.MessageTypeID.kServerInfoResultMsg :
                ret = new ServerInfoResultMsg(typeID, version);
                break;
            case MessageTypes.MessageTypeID.kPersonalDataResultMsg :
                ret = new PersonalDataResultMsg(typeID, version);
                break;
            case MessageTypes.MessageTypeID.kFailedAuthenticationResultMsg :
                ret = new FailedAuthenticationResultMsg(typeID, version);
                break;
            case MessageTypes.MessageTypeID.kIdentityInfoResultMsg :
                ret = new IdentityInfoResultMsg(typeID, version);
                break;
            case MessageTypes.MessageTypeID.kTestUserIDResultMsg :
                ret = new TestUserIDResultMsg(typeID, version);
                break;
            case MessageTypes.MessageTypeID.kFrozenIDResultMsg :
                ret = new FrozenIDResultMsg(typeID, version);
                break;
            case MessageTypes.MessageTypeID.kValidateRestorationCodeResultMsg :
                ret = new ValidateRestorationCodeResultMsg(typeID, version);
                break;
            case MessageTypes.MessageTypeID.kRegisterDeviceResultMsg :
                // A register-device reply is read as CreateAccountResultMsg, the type that
                // handleMessage casts to for handleCreateAccountResultMsg.
                ret = new CreateAccountResultMsg(typeID, version);
                break;
            case MessageTypes.MessageTypeID.kEnableRestorationResultMsg :
                ret = new EnableRestorationResultMsg(typeID, version);
                break;
            case MessageTypes.MessageTypeID.kGetRestorationCodeResultMsg :
                ret = new GetRestorationCodeResultMsg(typeID, version);
                break;
            case MessageTypes.MessageTypeID.kGetDevicesOfIdResultMsg :
                ret = new GetDevicesOfIdResultMsg(typeID, version);
                break;
            case MessageTypes.MessageTypeID.kDeleteMobileDeviceResultMsg :
                ret = new DeleteMobileDeviceResultMsg(typeID, version);
                break;
            case MessageTypes.MessageTypeID.kGetIDsWithOpenPortalSessionsResultMsg :
                ret = new GetIDsWithOpenPortalSessionsResultMsg(typeID, version);
                break;
            case MessageTypes.MessageTypeID.kGetPortalSessionsResultMsg :
                ret = new GetPortalSessionsResultMsg(typeID, version);
                break;
            default:
                // Read as a plain result code message, which handleMessage logs and drops.
                Log.write("ElleBexIDApi : createMessage: unknown type id " + typeID);
                ret = new ResultCodeMsg(typeID, version);
                break;
        }
        // ret is never null here, because every branch, including default, assigns it. The body is
        // therefore attached to every message this method returns.
        ret.setASNMsgBody(msgBody);

        return ret;
    }
    
    /// <summary>
    /// Dispatches by the message's own type ID, so each cast matches the class that createMessage
    /// built for that ID. A message whose ID has no case is logged and dropped.
    /// </summary>
    public override void handleMessage(MobileDeviceMessage message)
    {
        Log.write("ElleBexIDApi handleMessage : TypeID: " + message.getTypeID() + " " + (MessageTypes.MessageTypeID)message.getTypeID());
        switch ((MessageTypes.MessageTypeID)message.getTypeID())
        {
            case MessageTypes.MessageTypeID.kResultCodeMsg :
                handleResultCodeMsg((ResultCodeMsg)message);
                break;
            case MessageTypes.MessageTypeID.kCRAMChallengeMsg :
                handleCRAMChallengeMsg((CRAMChallengeMsg)message);
                break;
            case MessageTypes.MessageTypeID.kGetPendingSessionResultMsg :
                handlePendingSessionResultMsg((GetPendingSessionResultMsg)message);
                break;
            case MessageTypes.MessageTypeID.kPersonalDataResultMsg :
                handlePersonalDataResultMsg((PersonalDataResultMsg)message);
                break;
            case MessageTypes.MessageTypeID.kServerInfoResultMsg :
                handleServerInfoResultMsg((ServerInfoResultMsg)message);
                break;
            case MessageTypes.MessageTypeID.kIdentityInfoResultMsg :
                handleIdentityInfoResultMsg((IdentityInfoResultMsg)message);
                break;
            case MessageTypes.MessageTypeID.kFailedAuthenticationResultMsg :
                handleFailedAuthenticationResultMsg((FailedAuthenticationResultMsg)message);
                break;
            case MessageTypes.MessageTypeID.kTestUserIDResultMsg :
                handleTestUserIDResultMsg((TestUserIDResultMsg)message);
                break;
            case MessageTypes.MessageTypeID.kFrozenIDResultMsg :
                handleFrozenIDResultMsg((FrozenIDResultMsg)message);
                break;
            case MessageTypes.MessageTypeID.kValidateRestorationCodeResultMsg :
                handleRestorationValidationResultMsg((ValidateRestorationCodeResultMsg)message);
                break;
            case MessageTypes.MessageTypeID.kRegisterDeviceResultMsg :
                handleCreateAccountResultMsg((CreateAccountResultMsg)message);
                break;
            case MessageTypes.MessageTypeID.kEnableRestorationResultMsg :
                
                handleEnableRestorationResultMsg((EnableRestorationResultMsg)message);
                break;
            case MessageTypes.MessageTypeID.kGetRestorationCodeResultMsg :
                handleGetRestorationCodeResultMsg((GetRestorationCodeResultMsg)message);
                break;
            case MessageTypes.MessageTypeID.kGetDevicesOfIdResultMsg :
                handleGetDevicesOfIdResultMsg((GetDevicesOfIdResultMsg)message);
                break;
            case MessageTypes.MessageTypeID.kDeleteMobileDeviceResultMsg :
                handleDeleteMobileDeviceResultMsg((DeleteMobileDeviceResultMsg)message);
                break;
            case MessageTypes.MessageTypeID.kGetIDsWithOpenPortalSessionsResultMsg :
                handleGetIDsWithOpenPortalSessionsResultMsg((GetIDsWithOpenPortalSessionsResultMsg)message);
                break;
            case MessageTypes.MessageTypeID.kGetPortalSessionsResultMsg :
                handleGetPortalSessionsResultMsg((GetPortalSessionsResultMsg)message);
                break;
            default:
                Log.write("ElleBexIDApi : handleMessage: unknown TypeID");
                break;
        }
    }
	    
	    //========================================================================================
	    //  Trivial Getters and Setters
	    //========================================================================================
    
    public ElleBexIDTask getCurrentTask()
    {
        // Casts the stored int back. A value with no enum member comes back as an unnamed value of
        // the enum type.
        return (ElleBexIDTask)this.currentTask;
    }

    public void setPrivateKey(SecPrivateKeyRSA pk)
    {
        // Must be set before registerIdentity and before any CRAM challenge arrives. With null,
        // challenges are answered with kResultAnonymousIdentity.
        this.privateKey = pk;
    }
    
    
    
    //========================================================================================
    //  Task I/O
    //========================================================================================
    
    public void enableRestorationForIdentity(MobileAuthAccount identity, bool enable)
    {
         currentTask = (int)ElleBexIDTask.kElleBexIDTaskEnableRestoration;
         currentState = PKITaskState.kTaskStateTaskStarted;
         
         // Sends the enable flag for the account with no app metadata. The typed reply carries a
         // restoration code, which handleEnableRestorationResultMsg passes on.
         EnableRestorationMsg message = new EnableRestorationMsg(identity.getUserID(), identity.getKeyID(), identity.getDeviceIndex(), enable);
         
         sendMessage(message);
    }
    
    public void getRestorationCodeForIdentity(MobileAuthAccount identity)
    {
        currentTask = (int)ElleBexIDTask.kElleBexIDTaskGetRestorationCode;
        currentState = PKITaskState.kTaskStateTaskStarted;
        
        GetRestorationCodeMsg message = new GetRestorationCodeMsg(identity.getUserID(), identity.getKeyID(), identity.getDeviceIndex());
        
        sendMessage(message);
    }
    
    public void handleGetRestorationCodeResultMsg(GetRestorationCodeResultMsg message)
    {
        // The code from the reply is forwarded only for the get-restoration-code task. Otherwise
        // it is logged, and the task ends in both cases.
        switch ((ElleBexIDTask)this.currentTask)
        {
            case ElleBexIDTask.kElleBexIDTaskGetRestorationCode :
                apidelegate.getRestorationCodeResult(this, message.getResultCode(), message.getRestorationCode());
                break;
            default:
                Log.write("ElleBexIDApi : handleTestUserIDResultMsg: Unknown current task: " + this.currentTask);
                break;
        }
        
        this.taskEnded();
    }
    
    public void getDevicesOfIdentity(MobileAuthAccount identity)
    {
        currentTask = (int)ElleBexIDTask.kElleBexIDTaskGetDevicesOfId;
        currentState = PKITaskState.kTaskStateTaskStarted;
        
        // The reply lists the account's mobile devices, which handleGetDevicesOfIdResultMsg passes
        // to getDevicesOfIdResult.
        GetDevicesOfIdMsg message = new GetDevicesOfIdMsg(identity.getUserID(), identity.getKeyID(), identity.getDeviceIndex());
        
        sendMessage(message);
    }
    
    public void handleGetDevicesOfIdResultMsg(GetDevicesOfIdResultMsg message)
    {
        switch ((ElleBexIDTask)this.currentTask)
        {
            case ElleBexIDTask.kElleBexIDTaskGetDevicesOfId :
                apidelegate.getDevicesOfIdResult(this, message.getResultCode(), message.getMobileDevices());
                break;
            default:
                Log.write("ElleBexIDApi : handleGetDevicesOfIdResultMsg: Unknown current task: " + this.currentTask);
                break;
        }
    }
    
    public void deleteMobileDeviceOfIdentity(MobileAuthAccount identity, UInt32 deviceIndex)
    {
        currentTask = (int)ElleBexIDTask.kElleBexIDTaskDeleteMobileDevice;
        currentState = PKITaskState.kTaskStateTaskStarted;
        
        // identity.getDeviceIndex() identifies the requesting device, while deviceIndex names the
        // device to remove; both go into the message.
        DeleteMobileDeviceMsg message = new DeleteMobileDeviceMsg(identity.getUserID(), identity.getKeyID(), identity.getDeviceIndex(), deviceIndex);
        
        sendMessage(message);
    }
    
    private void handleDeleteMobileDeviceResultMsg(DeleteMobileDeviceResultMsg message)
    {
        switch ((ElleBexIDTask)this.currentTask)
        {
            case ElleBexIDTask.kElleBexIDTaskDeleteMobileDevice :
                // here the list of mobile devices must be passed on, this
                // list is used to update the local database!
                apidelegate.deleteMobileDeviceResult(this, message.getResultCode(), message.getMobileDevices());
                break;
            default:
                Log.write("ElleBexIDApi : handleDeleteMobileDeviceResultMsg: Unknown current task: " + this.currentTask);
                break;
        }
    }
    
    public void getIDsWithOpenPortalSessions()
    {
        currentTask = (int)ElleBexIDTask.kElleBexIDTaskGetIDsWithOpenPortalSessions;
        currentState = PKITaskState.kTaskStateTaskStarted;
        
        // The request carries no account identifiers. The reply lists the IDs that have open
        // portal sessions.
        GetIDsWithOpenPortalSessionsMsg message = new GetIDsWithOpenPortalSessionsMsg();
        
        sendMessage(message);
    }
    
    private void handleGetIDsWithOpenPortalSessionsResultMsg(GetIDsWithOpenPortalSessionsResultMsg message)
    {
        switch ((ElleBexIDTask)this.currentTask)
        {
            case ElleBexIDTask.kElleBexIDTaskGetIDsWithOpenPortalSessions:
                apidelegate.getIDsWithOpenPortalSessionsResult(this, message.getResultCode(), message.getElleBexIDsWithOpenPortalSessions());
                break;
            default:
                Log.write("ElleBexIDApi : handleGetIDsWithOpenPortalSessionsResultMsg: Unknown current task: " + this.currentTask);
                break;
        }
    }
    
    public void getPortalSessionsforIdentity(MobileAuthAccount identity)
    {
        currentTask = (int)ElleBexIDTask.kElleBexIDTaskGetPortalSession;
        currentState = PKITaskState.kTaskStateTaskStarted;

        GetPortalSessionsMsg message = new GetPortalSessionsMsg(identity.getUserID(), identity.getKeyID(), identity.getDeviceIndex());
        
        sendMessage(message);
    }
    
    private void handleGetPortalSessionsResultMsg(GetPortalSessionsResultMsg message)
    {
        switch ((ElleBexIDTask)this.currentTask)
        {
            // Both the get and the close portal-session tasks accept this reply, so after a close
            // the listener can receive the session list through getPortalSessionsResult. A bare
            // ResultCodeMsg for a close goes to closePortalSessionResult instead.
            case ElleBexIDTask.kElleBexIDTaskGetPortalSession:
            case ElleBexIDTask.kElleBexIDTaskClosePortalSession:
                apidelegate.getPortalSessionsResult(this, message.getResultCode(), message.getSessions());
                break;
            default:
                Log.write("ElleBexIDApi : handleGetIDsWithOpenPortalSessionsResultMsg: Unknown current task: " + this.currentTask);
                break;
        }
    }

    /// <summary>
    /// sessionID is a string here, unlike the Int64 IDs used for pending authentication sessions.
    /// </summary>
    public void closePortalSession(MobileAuthAccount identity, String sessionID)
    {
        currentTask = (int)ElleBexIDTask.kElleBexIDTaskClosePortalSession;
        currentState = PKITaskState.kTaskStateTaskStarted;
        
        ClosePortalSessionMsg message = new ClosePortalSessionMsg(identity.getUserID(), identity.getKeyID(),identity.getDeviceIndex(), sessionID);

        sendMessage(message);
    }

    //========================================================================================
    //  MobileDeviceMessage
    //========================================================================================

    public void setMetaDataForMsgsThatCanBeBlocked(ElleBexIDMsg msg)
    {
        // Called by several task starters just before sending. It writes four metadata fields on
        // the given message and replaces any values already there.
        msg.setAppBuildNumber(getBuildNumber());
        // Taken from the current thread's UI culture, so the same app on a thread with a different
        // culture reports a different two-letter code, for example "de" for a German UI culture.
        msg.setAppOsLanguage(Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName);
        msg.setAppOsType(4); // = Desktip Windows
        msg.setAppOsVersion(getOSVersionAsInt());
    }

    // As Int32: major version shifted by 16 bit, minor version shifted by 8 bit.
    // Sample: Version 6.1 => 0x00 06 01 00
    public Int32 getOSVersionAsInt()
    {
        // Example: 6.1 gives (6 << 16) + (1 << 8) = 393216 + 256 = 393472, or 0x00060100. The OS
        // build number is not included, and a minor version above 255 would spill into the major
        // byte.
        return (Environment.OSVersion.Version.Major << 16) + (Environment.OSVersion.Version.Minor << 8);
    }

    public Int32 getBuildNumber()
    {
        // Reads the version of the assembly that contains this code, which may differ from that of
        // the application that started the process.
        Version appVersion = Assembly.GetExecutingAssembly().GetName().Version;

        // Assembly: 2.0.9.0 => 0x02 00 09 00
        return (appVersion.Major << 24) + (appVersion.Minor << 16) + (appVersion.Build << 8) + appVersion.Revision;
    }


    }
}

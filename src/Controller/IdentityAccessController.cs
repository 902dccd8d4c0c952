/*
 * Base controller for screens that need the account's private key. It holds the account, the
 * decrypted key, the container control and the view to return to, and it shows the PasswordInput
 * screen in its various modes. Subclasses decrypt the key from the typed passcode and send a
 * server request. Server answers come back through the overridden callbacks here, which update the
 * account state, report a verified key or the remaining attempts to the password screen, and close
 * that screen on other results. closePasswordInput restores viewBefore, which subclasses capture
 * before their first screen replaces it.
 */
using System.Windows;
using System.Windows.Controls;
using BrariTro.CoreClasses.Cryptography.CryptoLib;
using BrariTro.Messages;
using BrariTro.Model;
using BrariTro.Network;
using BrariTro.Tabs.ElleBexIDTab;

namespace BrariTro.Controller
{
    public class IdentityAccessController : IdentityServerClientController
    {
        protected MobileAuthAccount identity;
        /// <summary>
        /// The decrypted private key: subclasses set it once the passcode opens the key, and
        /// privateKeyVerifiedWithResult clears it on any non-OK result.
        /// </summary>
        protected SecPrivateKeyRSA privateKey;
        /// <summary>
        /// Every view change goes through this control's dispatcher, so it must be set before
        /// startPasswordInput or closePasswordInput is called.
        /// </summary>
        protected ContentControl container;
        /// <summary>
        /// Content shown before the flow started; closePasswordInput puts it back.
        /// </summary>
        public object viewBefore;

        public ContentControl Container
        {
            get { return container; }
            set { container = value; }
        }

        //Mode = 2 = ask for old password
        //Mode = 3 = enter new password
        //Mode = 4 = repeat new password
        //Mode = 5 = ask for personal data
        //Mode = 8 = show mobile device
        public void startPasswordInput(int mode, bool isNumeric, string userID, int passwordLength, bool showPassDidNotMatch, string urlFromBrowser)
        {
            // A new PasswordInput is built on every call. Only the old, new and repeated-new modes
            // get their own prompt, and the did-not-match notice is used only in the new mode;
            // other modes keep the view's default prompt.
            Log.write("IdentityAccessController:startPasswordInput for user=" + userID);
            container.Dispatcher.Invoke(() =>
            {
                PasswordInput view = new PasswordInput();
                switch (mode)
                {
                    case PasswordInput.ASK_FOR_NEW_PASSWORD:
                        view.enterLabel.Content = SecLocString.getString("password_input_enter_new");
                        if (showPassDidNotMatch == true)
                        {
                            view.infoLabel.Text = SecLocString.getString("password_input_did_not_match");
                            view.infoLabel.Visibility = Visibility.Visible;
                        }
                        break;
                    case PasswordInput.ASK_FOR_OLD_PASSWORD:

                        view.enterLabel.Content = SecLocString.getString("password_input_enter_old");
                        break;
                    case PasswordInput.ASK_FOR_REPEATED_NEW_PASSWORD:

                        view.enterLabel.Content = SecLocString.getString("password_input_re_enter_new");
                        break;
                }
                MainView.getInstance().setTitle(SecLocString.getString("common_gui_passwordcontrollers_placeholder_password"));
                container.Content = view;
                view.userID = userID;
                view.mode = mode;
                view.userField.Content = userID;


            });
        }
        public void cancelPasswordInputForResultCode(ResultCodeMsg.ResultCode resultCode, bool showAlert)
        {
            Log.write("IdentityAccessController: Result code cancelPasswordInputForResultCode " + resultCode.ToString());
            // Lockout codes mark the account temporarily locked. kResultUserIDNotFound leaves the
            // password screen in place, and every other code closes it and restores the previous
            // view.
            switch (resultCode)
            {
                case ResultCodeMsg.ResultCode.kResultContinuousFailuresExceeded:

                    identity.setState(MobileAuthAccount.ElleBexIDState.StateTemporarilyLocked);
                    closePasswordInput();
                    break;
                case ResultCodeMsg.ResultCode.kResultUserIDNotFound:
                    //Special case, the user ID in message is not associated with an identity on server
                    break;
                case ResultCodeMsg.ResultCode.kResultIDLocked:
                    identity.setState(MobileAuthAccount.ElleBexIDState.StateTemporarilyLocked);
                    closePasswordInput();
                    break;
                default:
                    closePasswordInput();
                    break;
            }
            // When requested, the alert is shown for any code, after the view has changed.
            if (showAlert)
            {
                UIHelper.showStandardAlertWithTitle(ElleBexIDMessages.messagesTitleForResultCode(resultCode),
                    ElleBexIDMessages.messageContentForResultCode(resultCode));
            }
        }
        public void privateKeyVerifiedWithResult(ResultCodeMsg.ResultCode resultCode, int remainingAttempts)
        {
            Log.write("IdentityAccessController: Result code privateKeyVerifiedWithResult " + resultCode.ToString());
            // Any non-OK result drops the decrypted key, so a later request cannot reuse a key the
            // server did not accept.
            if (resultCode != ResultCodeMsg.ResultCode.kResultOK)
            {
                privateKey = null;
            }
            switch (resultCode)
            {
                case ResultCodeMsg.ResultCode.kResultOK:
                case ResultCodeMsg.ResultCode.kResultCRAuthenticationFailed:

                    // Example: kResultCRAuthenticationFailed with 2 remaining attempts leaves the
                    // state valid and passes 2 to setRemainingAttempts. With 0 attempts the
                    // account becomes temporarily locked and 0 is passed.
                    if (resultCode == ResultCodeMsg.ResultCode.kResultOK || remainingAttempts > 0)
                    {
                        identity.setState(MobileAuthAccount.ElleBexIDState.StateValid);
                    }
                    else
                    {
                        identity.setState(MobileAuthAccount.ElleBexIDState.StateTemporarilyLocked);
                    }
                    if (resultCode == ResultCodeMsg.ResultCode.kResultOK)
                    {
                        PasswordInput.getInstance().passwordVerified();
                    }
                    else
                    {
                        PasswordInput.getInstance().setRemainingAttempts(remainingAttempts);
                    }
                    break;
                default:
                    bool showAlert = true;
                    // kResultFrozenIDUnlocked closes the password screen without an alert.
                    if (resultCode == ResultCodeMsg.ResultCode.kResultFrozenIDUnlocked)
                    {
                        showAlert = false;
                    }
                    // This device no longer belongs to the account. The account is disabled, so
                    // it shows among the disabled IDs, the list is refreshed, and this alert
                    // replaces the generic one.
                    if (resultCode == ResultCodeMsg.ResultCode.kResultUserIDNotFound)
                    {
                        UIHelper.showStandardAlertWithTitle(SecLocString.getString("_device_no_longer_belongs_to_id_title"), SecLocString.getString("_device_no_longer_belongs_to_id_and_disabled"));
                        MobileAuthData.getInstance().disableIdentity(identity);
                        ElleBexIDContainer.getInstance().refresh();
                        showAlert = false;
                    }
                    // For kResultUserIDNotFound the cancel step changes no view, so the password
                    // screen stays as it is.
                    cancelPasswordInputForResultCode(resultCode, showAlert);
                    break;
            }
        }

        public void didUpdateIdentityInfo(MobileAuthAccount updatedIdentity)
        {

        }

        public override void handleResultCode(ResultCodeMsg.ResultCode resultCode, bool showAlert)
        {
            Log.write("IdentityAccessController: Result code handleResultCode " + resultCode.ToString());
            // The base handler is always called without its alert, so only this method decides
            // whether an alert is shown.
            base.handleResultCode(resultCode, false);
            if (resultCode != ResultCodeMsg.ResultCode.kResultOK)
            {
                // The account state is mapped from the result code; kResultOK resets it to valid.
                identity.setState(ResultCodeMsg.identityStateForResultCode(resultCode));
                if (showAlert)
                {
                    UIHelper.showStandardAlertWithTitle(ElleBexIDMessages.messagesTitleForResultCode(resultCode),
                        ElleBexIDMessages.messageContentForResultCode(resultCode));
                }
            }
            else
                identity.setState(MobileAuthAccount.ElleBexIDState.StateValid);
        }
        /// <summary>
        /// Returns null when no account is set; the key is attached only when one is held.
        /// </summary>
        public ElleBexIDApi newServerAPI()
        {
            if (identity != null)
            {
                ElleBexIDApi currentAPI = newServerAPIForIdentity(identity);
                if (privateKey != null)
                    currentAPI.setPrivateKey(privateKey);
                return currentAPI;
            }
            return null;
        }


        public override void privateKeyVerificationResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode)
        {
            // This callback brings no attempt count, so 0 is passed. A
            // kResultCRAuthenticationFailed arriving here therefore marks the account temporarily
            // locked and reports 0 remaining attempts.
            privateKeyVerifiedWithResult(resultCode, 0);
        }

        public override void authenticationFailedWithResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode, int remainingAttempts)
        {
            Log.write("IdentityAccessController: Result code authenticationFailedWithResult " + resultCode.ToString());
            // Only failures of the key-verification and personal-data tasks reach the password
            // flow; failures of other tasks are not acted on here.
            if (elleBexIDApi.getCurrentTask() == ElleBexIDApi.ElleBexIDTask.kElleBexIDTaskVerifyPrivateKey)
                privateKeyVerifiedWithResult(resultCode, remainingAttempts);
            else
            if (elleBexIDApi.getCurrentTask() == ElleBexIDApi.ElleBexIDTask.kElleBexIDTaskGetPersonalData)
                privateKeyVerifiedWithResult(resultCode, remainingAttempts);
        }

        public override void identityInfoResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode,
            MobileAuthAccount.ElleBexIDState identityState, System.DateTime ticketExpiry)
        {
            Log.write("IdentityAccessController: Result code identityInfoResult " + resultCode.ToString());
            // handleResultCode sets a state derived from the code and may show an alert; the state
            // reported by the server then replaces it.
            handleResultCode(resultCode, true);
            identity.setState(identityState);
            didUpdateIdentityInfo(identity);
        }

        public override void handleError(SecPKIServerAPI pkiServerAPI, string title, string message)
        {
            Log.write("IdentityAccessController: handleError " + title + " - " + message);


            // Errors are handled according to the task that failed. Errors from device-token
            // updates are dropped without a message, identity-info errors first call
            // didUpdateIdentityInfo, and all others go to the base handler.
            switch (((ElleBexIDApi)pkiServerAPI).getCurrentTask())
            {
                case ElleBexIDApi.ElleBexIDTask.kElleBexIDTaskGetIdentityInfo:
                    didUpdateIdentityInfo(identity);
                    base.handleError(pkiServerAPI, title, message);
                    break;
                case ElleBexIDApi.ElleBexIDTask.kElleBexIDTaskVerifyPrivateKey:
                    base.handleError(pkiServerAPI, title, message);
                    break;
                case ElleBexIDApi.ElleBexIDTask.kElleBexIDTaskUpdateDeviceToken:
                    break;
                default:
                    base.handleError(pkiServerAPI, title, message);
                    break;
            }
        }

        /// <summary>
        /// The password did not open the key: says so, and lets the user type it again.
        /// </summary>
        protected void showWrongPassword()
        {
            UIHelper.showStandardAlertWithTitle(SecLocString.getString("error"), SecLocString.getString("wrong_password"));
            // Works on the PasswordInput returned by getInstance, using its own dispatcher: hides
            // the progress indicator, removes the cover and clears the password box.
            PasswordInput passwordInput = PasswordInput.getInstance();
            passwordInput.Dispatcher.Invoke(() =>
            {
                passwordInput.progress.Visibility = Visibility.Hidden;
                GUI.CoverView.removeFromView(passwordInput.Content);
                passwordInput.passwordBox.Password = "";
            });
        }

        /// <summary>
        /// Subclasses may override this; the default puts viewBefore back on the UI thread.
        /// </summary>
        public virtual void closePasswordInput()
        {
            container.Dispatcher.Invoke(() =>
            {
                container.Content = viewBefore;
            });
        }
    }
}

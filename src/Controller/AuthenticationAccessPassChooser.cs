/*
 * Drives the mobile sign-in confirmation for one identity: a password unlocks the identity's
 * private key, the server is asked for a pending sign-in session, and the session is shown in one
 * of two ways. It appears either as a transaction to accept or reject, or as a grid of four icons
 * in which only one matches the session's pass icon. User actions call back into this controller,
 * which starts authenticate or deny requests through a fresh server API object, and the server's
 * replies arrive in the overridden result callbacks. Session fields stored in sessionReceived are
 * read later by the accept, deny, history and error paths, so sessionReceived must run before
 * them. Every swap of the container's content is dispatched to its UI thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;
using BrariTro.CoreClasses;
using BrariTro.CoreClasses.Cryptography.CryptoLib;
using static BrariTro.Messages.ResultCodeMsg;
using BrariTro.Model;
using BrariTro.Network;
using System.Windows;
using BrariTro.Tabs;
using BrariTro.GUI;
using BrariTro.Tabs.ElleBexIDTab;
using BrariTro.Storage;

namespace BrariTro.Controller
{
    public class AuthenticationAccessPassChooser : IdentityAccessController
    {

        /// <summary>
        /// Button and icon counts both fix the grid at four. sessionReceived fills
        /// PASS_BUTTON_COUNT slots from one pass icon plus three other icons, so a value above four
        /// would read past the three-element array of other icons.
        /// </summary>
        public static int PASS_BUTTON_COUNT = 4;
        public static int PASS_ICON_COUNT = 4;

        /// <summary>
        /// Wrong picks allowed per ticket session. With 2, the first wrong tap warns and lets the
        /// user retry, and the second aborts and returns to the previous view.
        /// </summary>
        public static int MAX_TICKET_ATTEMPTS = 2;

        /// <summary>
        /// Server ID of the session received last; accept, reject, deny and a correct pass pick all
        /// send it back to the server.
        /// </summary>
        private long sessionId;


        /// <summary>
        /// Remaining wrong picks, reset to MAX_TICKET_ATTEMPTS only when a session with access pass
        /// icons arrives.
        /// </summary>
        private int numberOfAuthentcationAttempts;
        /// <summary>
        /// Session details captured on receipt and reused in every history line about that sign-in;
        /// serverURL is kept without its scheme or a trailing slash.
        /// </summary>
        private string serverName;
        private string serverURL;
        /// <summary>
        /// Local time at which the session was received on this device.
        /// </summary>
        private DateTime sessionDate;


        /// <summary>
        /// Position 0 to 3 of the button that shows the real pass icon, drawn at random per session
        /// and compared against the tapped position in passSelected.
        /// </summary>
        private int passButtonIndex;
        /// <summary>
        /// Images in button order, fixed at four entries by the constructor.
        /// </summary>
        private BitmapImage[] passButtons;

        /// <summary>
        /// Set by the constructor, so getInstance returns the most recently created controller, or
        /// null if none exists yet.
        /// </summary>
        private static AuthenticationAccessPassChooser instance = null;

        /// <summary>
        /// Current view for the session, either a TransactionChoose or a TicketChoose; it is reused
        /// when returning from help and for progress display.
        /// </summary>
        private Sources.Tabs.ElleBexIDTab.Chooser chooser;

        public static AuthenticationAccessPassChooser getInstance()
        {
            return instance;
        }

        public AuthenticationAccessPassChooser()
        {
            instance = this;
            this.passButtons = new BitmapImage[4];
        }

        /// <summary>
        /// Stores the identity before asking for its passcode, because verifyPassword later
        /// decrypts this identity's key. The numeric flag and length come from the identity so that
        /// the input matches its passcode type.
        /// </summary>
        public void startPasswordInputForIdentity(MobileAuthAccount theIdentity)
        {
            this.identity = theIdentity;
            base.startPasswordInput(1, theIdentity.isPasscodeNumeric(), theIdentity.getUserID(), theIdentity.getNumericPasscodeLength(), false, null);
        }

        /// <summary>
        /// A password is accepted when it decrypts the identity's private key; a null result means
        /// a wrong password. The key is stored in privateKey before the check, so a failed attempt
        /// leaves it null. On success, a new server API given that key asks for the pending
        /// session, whose reply arrives in pendingSessionResult or authenticationFailedWithResult.
        /// </summary>
        public void verifyPassword(string thePassword)
        {
            SecPrivateKeyRSA assumedPrivateKey = this.identity.decryptPrivateKey(thePassword);
            privateKey = assumedPrivateKey;

            if (assumedPrivateKey != null)
            {
                this.serverAPI = this.newServerAPI();
                this.serverAPI.setPrivateKey(assumedPrivateKey);

                serverAPI.getPendingSessionForIdentity(this.identity);
            }
            else
            {
                Log.write("AuthenticationAccessPassChooser : verifyPassword assumedPrivateKey == null");
                showWrongPassword();
            }
        }

        /// <summary>
        /// Only a failure of the pending session request is handled here: it writes a history entry
        /// with the remaining attempts and passes that count on. Failures of other tasks go to the
        /// base handler.
        /// </summary>
        public override void authenticationFailedWithResult(ElleBexIDApi elleBexIDApi, ResultCode resultCode, int remainingAttempts)
        {
            Log.write("AuthenticationAccessPassChooser : Result code authenticationFailedWithResult " + resultCode);
            if (elleBexIDApi.getCurrentTask() == ElleBexIDApi.ElleBexIDTask.kElleBexIDTaskGetPendingSession)
            {
                string msg = string.Format(SecLocString.getString("access_to_1_s_at_2_s_denied_3_d_attempts_remaining_"), this.identity.getUserID(), this.stringFromDate(DateTime.Now), remainingAttempts);
                ElleBexIDHistory.getInstance().addHistoryItem(msg);
                privateKeyVerifiedWithResult(resultCode, remainingAttempts);

            }
            else
            {
                base.authenticationFailedWithResult(elleBexIDApi, resultCode, remainingAttempts);
            }
        }
        /// <summary>
        /// Runs for every pending session reply. A success with a session shows the chooser and
        /// increments the identity's received ticket count. Anything else, including OK with a null
        /// session, writes a history entry saying no sign-in is pending. Both paths then report the
        /// result with zero remaining attempts.
        /// </summary>
        public override void pendingSessionResult(ElleBexIDApi elleBexIDApi, ResultCode resultCode, AuthenticationSession session)
        {
            Log.write("AuthenticationAccessPassChooser : Result code pendingSessionResult " + resultCode);
            if (resultCode == ResultCode.kResultOK && session != null)
            {
                this.sessionReceived(session);
                this.identity.setReceivedTicketsCount(this.identity.getReceivedTicketsCount() + 1);
            }
            else
            {
                string msg = string.Format(SecLocString.getString("no_sign_in_pending_for_at"), identity.getUserID(), this.identity.getServer().getAddress()) + " (" + this.stringFromDate(DateTime.Now) + ")";
                ElleBexIDHistory.getInstance().addHistoryItem(msg);


            }
            privateKeyVerifiedWithResult(resultCode, 0);
        }

        /// <summary>
        /// Runs on the container's UI thread because it creates and shows views. It stores the
        /// session details first, since history and error messages use them later, then builds one
        /// of two views depending on whether the session asks for access pass icons.
        /// </summary>
        public void sessionReceived(AuthenticationSession session)
        {
            this.container.Dispatcher.Invoke(() =>
            {
                sessionId = session.getSessionID();
                this.serverName = session.getServerName();
                this.serverURL = session.getServerAddress();
                this.sessionDate = DateTime.Now;

                // An absent address is replaced by a localized placeholder, which then goes
                // through the same stripping below.
                if (serverURL == null || serverURL.Equals(""))
                {
                    this.serverURL = SecLocString.getString("unknown_server");
                }

                // Strips the scheme and one trailing slash so that history lines and the ticket
                // view show only host and path; an https address ending in a slash loses both.
                serverURL = serverURL.Replace("https://", "");
                serverURL = serverURL.Replace("http://", "");
                // Remove trailing '/'
                if (serverURL.EndsWith("/"))
                {
                    serverURL = serverURL.Remove(serverURL.Length - 1);
                }

                // Without pass icons, the user just confirms or rejects the transaction text,
                // which is handled by acceptSession and rejectSession.
                if (!session.isShowAccessPassIcons())
                {
                    Log.write("Showing Transaction without Access Passes");
                    chooser = new TransactionChoose();
                    ((TransactionChoose)chooser).confirmTitle.Text = session.getTransactionMsg();
                    Log.write("TransactionMsg: '" + session.getTransactionMsg() + "'");
                    Log.write("ConfirmTitle Width=" + ((TransactionChoose)chooser).confirmTitle.Width + " Height=" + ((TransactionChoose)chooser).confirmTitle.Height);
                    if (session.getTransactionMetaInfo() != null)
                    {
                        Log.write("Transaction also contains MetaData");

                        ((TransactionChoose)chooser).showMetaData(session);

                    }
                    Log.write("MetaInfo Width=" + ((TransactionChoose)chooser).metaInfo.Width + " Height=" + ((TransactionChoose)chooser).metaInfo.Height);


                }
                else
                {
                    Log.write("Showing Transaction with Access Passes");
                    // Ticket flow: the user must tap the button showing the session's pass icon
                    // among three other icons.
                    chooser = new TicketChoose();
                    this.numberOfAuthentcationAttempts = AuthenticationAccessPassChooser.MAX_TICKET_ATTEMPTS;
                    // Next(4) yields 0 to 3, one value per button.
                    this.passButtonIndex = new Random().Next(4);

                    BitmapImage[] otherImages = { this.createImageFromBytes(session.getOtherIcon1()),
                                                  this.createImageFromBytes(session.getOtherIcon2()),
                                                  this.createImageFromBytes(session.getOtherIcon3()) };

                    // Walks the four slots, putting the pass icon at passButtonIndex and the three
                    // other icons in order elsewhere. With passButtonIndex 2, slot 0 gets other
                    // icon 1, slot 1 gets other icon 2, slot 2 gets the pass icon and slot 3 gets
                    // other icon 3; otherImagesCnt ends at 3, matching the array length.
                    int otherImagesCnt = 0;
                    for (int i = 0; i < PASS_BUTTON_COUNT; i++)
                    {
                        if (i == this.passButtonIndex)
                        {
                            this.passButtons[i] = this.createImageFromBytes(session.getPassIcon());
                        }
                        else
                        {
                            this.passButtons[i] = otherImages[otherImagesCnt++];
                        }
                    }

                    ((TicketChoose)chooser).showPasses(passButtons);

                    ((TicketChoose)chooser).userField.Content = this.serverURL;
                }
                // The new view is swapped in only after it has been fully filled.
                this.container.Content = chooser;

            });
        }

        /// <summary>
        /// Decodes icon bytes into a bitmap scaled to 200 pixels wide; because only the width is
        /// set, the decoder keeps the aspect ratio.
        /// </summary>
        private BitmapImage createImageFromBytes(byte[] array)
        {
            var stream = new MemoryStream(array);
            var data = new BitmapImage();
            data.BeginInit();
            data.StreamSource = stream;
            data.DecodePixelWidth = 200;
            data.EndInit();
            return data;
        }


        /// <summary>
        /// passSelected is the tapped button position. A match starts authenticating the pending
        /// session, whose reply comes to authenticateSessionResult. A miss uses up one attempt:
        /// with MAX_TICKET_ATTEMPTS at 2, the first miss leaves 1 and shows a retry alert, and the
        /// second leaves 0, shows an abort alert and restores the previous view.
        /// </summary>
        public void passSelected(int passSelected)
        {
            if (this.passButtonIndex == passSelected)
            {
                chooser.showProgress();
                this.serverAPI = this.newServerAPI();
                this.serverAPI.authenticatePendingSession(sessionId, this.identity);
                
            }
            else
            {
                this.numberOfAuthentcationAttempts--;

                if (this.numberOfAuthentcationAttempts > 0)
                {
                    UIHelper.showStandardAlertWithTitle(SecLocString.getString("wrong_access_pass_selected"), SecLocString.getString("tap_on_the_right_access_pass_to_complete_your_authentication_try_again"));
                }
                else
                {
                    UIHelper.showStandardAlertWithTitle(SecLocString.getString("wrong_access_pass_selected"), SecLocString.getString("the_authentication_has_been_aborted"));
                    this.container.Dispatcher.Invoke(() =>
                    {
                        this.container.Content = this.viewBefore;
                    });
                }

                // Progress is stopped on every miss, including the one that aborts.
                chooser.stopProgress(true);
            }
        }

        /// <summary>
        /// Handles the server reply about a frozen ID. Only the unlocked result informs the user,
        /// appending the priority code when one is given, and records the earlier suspension in
        /// history; other codes are only logged. Both paths then report the result with zero
        /// remaining attempts.
        /// </summary>
        public override void frozenIdResult(ElleBexIDApi elleBexIDApi, ResultCode resultCode, string priorityCode)
        {
            Log.write("AuthenticationAccessPassChooser : Result code frozenIdResult " + resultCode);
            if (resultCode == ResultCode.kResultFrozenIDUnlocked)
            {
                string message = SecLocString.getString("account_has_now_been_unlocked_re_type_your_user_short_name_on_the_website_and_proceed_as_usual");
                if (priorityCode != null)
                {
                    message = message + string.Format(SecLocString.getString("your_priority_code_is"), priorityCode);
                }
                UIHelper.showStandardAlertWithTitle(SecLocString.getString("restart_sign_in"), message);
               
                string msg = string.Format(SecLocString.getString("sign_ins_for_1_s_had_been_suspended_due_to_simultaneous_sign_in_attempts"), identity.getUserID(), stringFromDate(DateTime.Now));
                ElleBexIDHistory.getInstance().addHistoryItem(msg);
            }
            else
            {
                Log.write("AuthenticationAccessPassChooser : " + string.Format("Unknown resultCode: {0}", resultCode));
            }
            privateKeyVerifiedWithResult(resultCode, 0);
        }
        /// <summary>
        /// History is written first for every code, then the base handler runs with its alert
        /// turned off so that only this method's alerts appear. OK and frozen-unlocked never alert
        /// here. Other codes alert only when showAlert is true, using session-specific texts for
        /// the listed session codes and the generic message otherwise.
        /// </summary>
        public override void handleResultCode(ResultCode resultCode, bool showAlert)
        {
            Log.write("AuthenticationAccessPassChooser : Result code handleResultCode " + resultCode);
            this.writeHistoryForResultCode(resultCode);

            base.handleResultCode(resultCode, false);

            switch (resultCode)
            {
                case ResultCode.kResultOK:
                    break;
                case ResultCode.kResultFrozenIDUnlocked:
                    break;
                default:
                    if (showAlert)
                    {
                        string title;
                        string msg;

                        switch (resultCode)
                        {
                            case ResultCode.kResultSessionExpired:
                                title = ElleBexIDMessages.messagesTitleForResultCode(resultCode);
                                msg = SecLocString.getString("this_sign_in_has_expired");
                                break;
                            case ResultCode.kResultSessionSuspended:
                                title = ElleBexIDMessages.messagesTitleForResultCode(resultCode);
                                msg = SecLocString.getString("multiple_simultaneous_sign_in_attempts_with_your_user_name_have_been_detected_for_security_reasons_this_sign_in_was_suspended_by_the_server_please_try_again");
                                break;
                            case ResultCode.kResultSessionCancelled:
                                title = ElleBexIDMessages.messagesTitleForResultCode(resultCode);
                                msg = SecLocString.getString("this_sign_in_has_been_cancelled");
                                break;
                            case ResultCode.kResultSessionNotValidForUser:
                                title = ElleBexIDMessages.messagesTitleForResultCode(resultCode);
                                msg = SecLocString.getString("this_sign_in_does_not_belong_to_the_ellebex_id");
                                break;
                            case ResultCode.kResultSessionIDNotFound:
                                title = ElleBexIDMessages.messagesTitleForResultCode(resultCode);
                                msg = SecLocString.getString("this_sign_in_is_unknown_to_the_server");
                                break;
                            case ResultCode.kResultSessionDenied:
                                title = ElleBexIDMessages.messagesTitleForResultCode(resultCode);
                                msg = SecLocString.getString("this_sign_in_has_been_rejected");
                                break;
                            case ResultCode.kResultSessionInvalid:
                                title = ElleBexIDMessages.messagesTitleForResultCode(resultCode);
                                msg = SecLocString.getString("this_sign_in_is_invalid");
                                break;
                            default:
                                title = ElleBexIDMessages.messagesTitleForResultCode(resultCode);
                                msg = ElleBexIDMessages.messageContentForResultCode(resultCode);

                                // The generic message is extended when the identity has become
                                // inoperative.
                                if (this.identity.isInoperative())
                                {
                                    msg += SecLocString.getString("_this_id_is_no_longer_available_and_has_been_disabled");
                                }
                                break;
                        }

                        UIHelper.showStandardAlertWithTitle(title, msg);
                    }
                    break;
            }
        }
        /// <summary>
        /// Writes history only while the current task authenticates or suspends a session; other
        /// tasks write nothing. An OK reply is logged as a success for authentication and as a
        /// denial for suspension. Unlisted codes log the generic message for the code as the
        /// failure reason.
        /// </summary>
        private void writeHistoryForResultCode(ResultCode resultCode)
        {
            if (serverAPI.getCurrentTask() == ElleBexIDApi.ElleBexIDTask.kElleBexIDTaskAuthenticateSession
                || serverAPI.getCurrentTask() == ElleBexIDApi.ElleBexIDTask.kElleBexIDTaskSuspendSession)
            {
                string message = null;

                switch (resultCode)
                {
                    case ResultCode.kResultOK:
                        if (serverAPI.getCurrentTask() == ElleBexIDApi.ElleBexIDTask.kElleBexIDTaskAuthenticateSession)
                        {
                            message = string.Format(SecLocString.getString("log_sign_in_for_1_s_at_2_s_3_s_at_4_s_was_successful"), this.identity.getUserID(), this.serverName, this.serverURL, this.stringFromDate(this.sessionDate));
                        }
                        else
                        {
                            message = string.Format(SecLocString.getString("sign_in_for_1_s_at_2_s_3_s_at_4_s_was_denied_"), new object[] { this.identity.getUserID(), this.serverName, this.serverURL, this.stringFromDate(this.sessionDate) });
                        }
                        break;
                    case ResultCode.kResultSessionExpired:
                        message = string.Format(SecLocString.getString("sign_in_for_1_s_at_2_s_3_s_at_4_s_was_timed_out_"), new object[] { this.identity.getUserID(), this.serverName, this.serverURL, this.stringFromDate(this.sessionDate) });
                        break;
                    case ResultCode.kResultSessionCancelled:
                        message = string.Format(SecLocString.getString("sign_in_for_1_s_at_2_s_3_s_at_4_s_was_cancelled_"), new object[] { this.identity.getUserID(), this.serverName, this.serverURL, this.stringFromDate(this.sessionDate) });
                        break;
                    case ResultCode.kResultSessionSuspended:
                        message = string.Format(SecLocString.getString("sign_in_for_1_s_at_2_s_3_s_at_4_s_was_retracted_"), new object[] { this.identity.getUserID(), this.serverName, this.serverURL, this.stringFromDate(this.sessionDate) });
                        break;
                    default:
                        message = string.Format(SecLocString.getString("sign_in_for_1_s_at_2_s_3_s_at_4_s_failed_due_to_5_s_"), new object[] { this.identity.getUserID(), this.serverName, this.serverURL, this.stringFromDate(this.sessionDate), ElleBexIDMessages.messageContentForResultCode(resultCode) });
                        break;
                }
                if (message != null)
                {
                    ElleBexIDHistory.getInstance().addHistoryItem(message);
                }
            }
        }


        /// <summary>
        /// Runs after a correct pass pick or acceptSession. Alerts and history come from
        /// handleResultCode, and progress ends on any result. Only OK returns to viewBefore and
        /// refreshes the account list and main view.
        /// </summary>
        public override void authenticateSessionResult(ElleBexIDApi elleBexIDApi, ResultCode resultCode)
        {
            Log.write("AuthenticationAccessPassChooser : Result code authenticateSessionResult " + resultCode);
            this.handleResultCode(resultCode, true);
            container.Dispatcher.Invoke(() => {
                chooser.stopProgress(false);

            });
            if (resultCode == ResultCode.kResultOK)
            {
                Log.write("AuthenticationAccessPassChooser : " + string.Format("Session {0} was successfully authenticated.", this.sessionId));
                this.container.Dispatcher.Invoke(() =>
                {
                    this.container.Content = viewBefore;
                    // Casts the restored view to AccountList, so viewBefore must be one at this
                    // point or the cast throws.
                    OverlayMessage.showMessage(SecLocString.getString("successfully_authenticated"), ((AccountList)this.container.Content).Content);
                    InternalStorage.getInstance().setShowTutorial(false);
                    AccountList.getInstance().refreshList();
                    MainView.getInstance().showSuccess(SecLocString.getString("successfully_authenticated"));
                });
            }
        }

        /// <summary>
        /// Accept path for transaction views: it shows progress, then authenticates the stored
        /// session with a new server API.
        /// </summary>
        public void acceptSession()
        {
            this.chooser.showProgress();
            this.serverAPI = this.newServerAPI();
            this.serverAPI.authenticatePendingSession(this.sessionId, this.identity);
        }

        /// <summary>
        /// Reject path for transaction views: it shows progress before asking the server to deny
        /// the session.
        /// </summary>
        public void rejectSession()
        {
            this.chooser.showProgress();
            this.serverAPI = this.newServerAPI();
            this.serverAPI.denyPendingSession(this.sessionId, this.identity);
        }

       
        /// <summary>
        /// Restores the view shown before the chooser; it is also used after a denial and on
        /// network errors.
        /// </summary>
        public override void backClicked()
        {
            this.container.Dispatcher.Invoke(() => {
                this.container.Content = this.viewBefore; });
        }

        /// <summary>
        /// Returns from the help view to the same chooser instance, keeping its state.
        /// </summary>
        public void backFromHelp()
        {
            this.container.Dispatcher.Invoke(() => {
                this.container.Content = chooser;
            });
        }

        public void helpClicked()
        {
            this.container.Dispatcher.Invoke(() => {
                this.container.Content = new TicketChooseHelp();
            });
        }

        /// <summary>
        /// Denies the stored session without touching the progress display, unlike rejectSession.
        /// </summary>
        public void denySession()
        {
            this.serverAPI = this.newServerAPI();
            this.serverAPI.denyPendingSession(this.sessionId, this.identity);
        }

        /// <summary>
        /// On OK, progress is ended on whichever view is showing. That is the transaction chooser
        /// itself, or otherwise the help view, which must then be the container's content or the
        /// cast throws. The method then returns to the previous view and shows a success message.
        /// Non-OK results are covered by handleResultCode alone.
        /// </summary>
        public override void denySessionResult(ElleBexIDApi elleBexIDApi, ResultCode resultCode)
        {
            Log.write("AuthenticationAccessPassChooser : Result code denySessionResult " + resultCode);
            this.handleResultCode(resultCode, true);

            if (resultCode == ResultCode.kResultOK)
            {

                this.container.Dispatcher.Invoke(
                    () =>
                    {
                        if (chooser is TransactionChoose)
                        {
                            chooser.stopProgress(false);
                        }
                        else
                        {
                            ((TicketChooseHelp)this.container.Content).stopProgress();
                        }
                        Log.write("AuthenticationAccessPassChooser : " + string.Format("Session {0} was successfully denied.", this.sessionId));
                        // backClicked dispatches again; called from the UI thread, Invoke runs the
                        // swap at once, so the success message follows the restored view.
                        this.backClicked();

                        MainView.getInstance().showSuccess(SecLocString.getString("session_was_successfully_denied"));
                    }
                );
            }
        }

        /// <summary>
        /// Any transport error marks the server unavailable. During authenticate or suspend, a
        /// history line records the failure, using the message when present and the title
        /// otherwise, and the view is restored. During the pending-session request, the view is
        /// only restored. The base handler runs last in every case.
        /// </summary>
        public override void handleError(SecPKIServerAPI pkiServerAPI, string errorTitle, string message)
        {
            Log.write("AuthenticationAccessPassChooser : handleError " + errorTitle + " - " + message);
            server.setState(BrariTro.Model.IdentityServer.IdentityServerState.ServerStateUnavailable);

            if (this.serverAPI.getCurrentTask() == ElleBexIDApi.ElleBexIDTask.kElleBexIDTaskAuthenticateSession
                || this.serverAPI.getCurrentTask() == ElleBexIDApi.ElleBexIDTask.kElleBexIDTaskSuspendSession)
            {
                string theMessage;

                if (message != null)
                {
                    theMessage = string.Format(SecLocString.getString("sign_in_for_1_s_at_2_s_3_s_at_4_s_failed_due_to_5_s_"), new object[] { this.identity.getUserID(), this.serverName, this.serverURL, this.stringFromDate(this.sessionDate), message });
                }
                else
                {
                    theMessage = string.Format(SecLocString.getString("sign_in_for_1_s_at_2_s_3_s_at_4_s_failed_due_to_5_s_"), new object[] { this.identity.getUserID(), this.serverName, this.serverURL, this.stringFromDate(this.sessionDate), errorTitle });
                }

                this.backClicked();

                ElleBexIDHistory.getInstance().addHistoryItem(theMessage);
            }
            else if (this.serverAPI.getCurrentTask() == ElleBexIDApi.ElleBexIDTask.kElleBexIDTaskGetPendingSession)
            {
                this.backClicked();
            }
            base.handleError(pkiServerAPI, errorTitle, message);

        }

        /// <summary>
        /// Formats local times for history entries as two-digit day, month and year followed by
        /// 24-hour time.
        /// </summary>
        private string stringFromDate(System.DateTime date)
        {
            string format = "dd.MM.yy HH:mm:ss";
            return date.ToString(format);
        }
    }
}

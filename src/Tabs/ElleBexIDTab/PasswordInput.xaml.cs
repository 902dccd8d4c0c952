/*
 * One password screen is reused for several flows. The integer mode decides which controller,
 * reached through its static getInstance, gets the typed password on Next or Enter, and which back
 * action runs on Cancel. The most recently built instance is kept in a static field so that other
 * code can reach it. Callers report the result back through setRemainingAttempts after a rejected
 * password, which uncovers the view, and through passwordVerified, which forwards success for the
 * modes that handle it. A mode of 0, the default, matches no case in any switch.
 */
#region Using Directives

using BrariTro.Controller;
using BrariTro.GUI;
using BrariTro.Sources.Tabs;
using BrariTro.Tabs.EditAccountTab;
using BrariTro.Tabs.MoreTab;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

#endregion

namespace BrariTro.Tabs.ElleBexIDTab
{
    public partial class PasswordInput :UserControl, IToolbar
    {
        /// <summary>
        /// These are the values stored in mode, which the switches in nextClicked, cancelClicked
        /// and passwordVerified branch on.
        /// </summary>
        public const int ENTER_PASS_LOGIN = 1;
        public const int ENTER_OLD_PASS_CHANGE = 2;
        public const int ENTER_NEW_PASS_CHANGE = 3;
        public const int ENTER_NEW_PASS_2_CHANGE = 4;
        public const int ENTER_PASS_CHANGE_PERSONAL_DATA = 5;
        public const int ENTER_PASS_CHANGE_KEY_PAIR = 6;
        public const int ENTER_PASS_RESTORATION = 7;
        public const int ENTER_PASS_DEVICES = 8;
        public const int ENTER_PASS_SHOW_SESSIONS = 9;

        /// <summary>
        /// The modes as the controllers that ask for a password name them.
        /// </summary>
        public const int ASK_FOR_OLD_PASSWORD = ENTER_OLD_PASS_CHANGE;
        public const int ASK_FOR_NEW_PASSWORD = ENTER_NEW_PASS_CHANGE;
        public const int ASK_FOR_REPEATED_NEW_PASSWORD = ENTER_NEW_PASS_2_CHANGE;
        public const int ASK_FOR_PERSONAL_DATA_ACCESS = ENTER_PASS_CHANGE_PERSONAL_DATA;
        /// <summary>
        /// Login, key pair, restoration and sessions have no alias and exist only under their
        /// ENTER_ names.
        /// </summary>
        public const int ASK_FOR_SHOW_MOBILEDEVICE = ENTER_PASS_DEVICES;

        /// <summary>
        /// Every constructor call sets this field, so getInstance returns the last PasswordInput
        /// built, or null before any exists.
        /// </summary>
        private static PasswordInput instance;

        public string userID;
        /// <summary>
        /// Every Next, Cancel and passwordVerified call reads this field, so changing it mid-flow
        /// sends the next action to a different controller.
        /// </summary>
        public int mode;

        public static PasswordInput getInstance()
        {
            return instance;
        }

        public PasswordInput()
        {
            this.InitializeComponent();

            // A RoutedCommand with a Return key gesture makes Enter anywhere inside the control
            // act like Next; onLoaded rebuilds this binding.
            RoutedCommand command = new RoutedCommand();
            command.InputGestures.Add(new KeyGesture(Key.Return));
            this.CommandBindings.Add(new CommandBinding(command, nextClicked));
            instance = this;
        }

        /// <summary>
        /// These are the IToolbar callbacks: the left item cancels, and both the add item and the
        /// right item submit.
        /// </summary>
        public void leftToolbarItemClicked(object sender, RoutedEventArgs e)
        {
            cancelClicked(sender, e);
        }

        public void addClicked(object sender, RoutedEventArgs e)
        {
            this.nextClicked(sender, e);
        }

        public void rightToolbarItemClicked(object sender, RoutedEventArgs e)
        {
            this.nextClicked(sender, e);
        }
        /// <summary>
        /// This is true while the info or attempts labels are on screen after a rejected password,
        /// so that the next submit hides them before the new check starts.
        /// </summary>
        private bool showingPasswordAttempts;

        private void nextClicked(object sender, RoutedEventArgs e)
        {
            // cover view
            CoverView.coverView(this.Content);
            // The content is covered and progress is shown before the password is handed on, so
            // the user cannot edit or resubmit during the check; the invalid new password branch
            // and setRemainingAttempts undo this.
            progress.Visibility = Visibility.Visible;

            if (showingPasswordAttempts)
            {
                this.infoLabel.Visibility = System.Windows.Visibility.Hidden;
                this.attemptLabel.Visibility = System.Windows.Visibility.Hidden;
                this.showingPasswordAttempts = false;
            }
            // Each branch hands the raw password to the controller for the current mode; if that
            // controller's instance is null, the call is skipped.
            switch (mode)
            {
                case ENTER_PASS_LOGIN:
                    {
                        if (AuthenticationAccessPassChooser.getInstance() != null)
                        {
                            AuthenticationAccessPassChooser.getInstance().verifyPassword(passwordBox.Password);
                        }
                        return;
                    }
                case ENTER_PASS_CHANGE_PERSONAL_DATA:
                    {
                        if (EditPersonalDataController.getInstance() != null)
                        {
                            EditPersonalDataController.getInstance().verifyPassword(passwordBox.Password);
                        }
                        return;
                    }
                case ENTER_PASS_CHANGE_KEY_PAIR:
                    {
                        if (RegenerateKeypairController.getInstance() != null)
                        {
                            RegenerateKeypairController.getInstance().verifyPassword(passwordBox.Password);
                        }
                        return;
                    }
                case ENTER_OLD_PASS_CHANGE:
                    {
                        if (ChangePasswordController.getInstance() != null)
                        {
                            ChangePasswordController.getInstance().verifyPassword(this.passwordBox.Password);
                        }
                        return;
                    }
                case ENTER_NEW_PASS_CHANGE:
                    {
                        // Only the new password is checked locally before the controller sees it.
                        // For example, with a minimum of 8, a 7-character password fails, and the
                        // length message is shown instead of moving on.
                        string newPass = this.passwordBox.Password;
                        if (this.isPasswordValid(newPass))
                        {
                            ChangePasswordController.getInstance().newPasswordEntered(newPass);
                        }
                        else
                        {
                            // Dispatcher.Invoke runs the UI changes on the control's thread.
                            // Setting showingPasswordAttempts lets the next submit hide the
                            // message, and removing the cover lets the user type again.
                            this.Dispatcher.Invoke((Action)(() =>
                            {
                                this.showingPasswordAttempts = true;
                                this.infoLabel.Text = PasswordInput.messageContentForInvalidPassword();
                                this.infoLabel.Visibility = System.Windows.Visibility.Visible;
                                CoverView.removeFromView(this.Content);
                                this.progress.Visibility = Visibility.Hidden;
                            }));
                        }
                        return;
                    }
                case ENTER_NEW_PASS_2_CHANGE:
                    {
                        {
                            // The repeated password goes to the controller without a length check
                            // here; any comparison with the first entry is up to
                            // rePasswordEntered.
                            string newPass2 = this.passwordBox.Password;
                            ChangePasswordController.getInstance().rePasswordEntered(newPass2);
                        }
                        return;
                    }

                case ENTER_PASS_RESTORATION:
                    {
                        if (RestorationSettingsController.getInstance() != null)
                        {
                            RestorationSettingsController.getInstance().verifyPassword(this.passwordBox.Password);
                        }
                        return;
                    }
                case ENTER_PASS_DEVICES:
                    if (DevicesOfIDController.getInstance() != null)
                    {
                        DevicesOfIDController.getInstance().verifyPassword(passwordBox.Password);
                    }
                    // This case ends with break rather than return, which has the same effect
                    // because nothing follows the switch.
                    break;
                case ENTER_PASS_SHOW_SESSIONS:
                    {
                        if (RemoteLogoutController.getInstance() != null)
                        {
                            RemoteLogoutController.getInstance().verifyPassword(this.passwordBox.Password);
                        }
                        return;
                    }
            }
        }

        /// <summary>
        /// The length message is built from app properties, and a maximum of 0 selects the text
        /// without an upper bound. For example, min 8 and max 0 formats create_wizard_too_short
        /// with 8, while min 8 and max 64 formats both values into
        /// create_wizard_too_short_or_too_long.
        /// </summary>
        public static string messageContentForInvalidPassword()
        {
            int passwordMinimumLength = AppProperties.intValueForKey("ellebexid_password_minimum_length_chars");
            int passwordMaximumLength = AppProperties.intValueForKey("ellebexid_password_maximum_length_chars");
            if (passwordMaximumLength == 0)
            {
                return string.Format(SecLocString.getString("create_wizard_too_short"), passwordMinimumLength);
            }
            else
            {
                return string.Format(SecLocString.getString("create_wizard_too_short_or_too_long"), passwordMinimumLength, passwordMaximumLength);
            }
        }

        /// <summary>
        /// The flag is set before and outside the dispatcher call, so a later submit hides both
        /// labels. infoLabel is shown with whatever text it already holds, and the cover and
        /// progress are removed so the user can retry.
        /// </summary>
        public void setRemainingAttempts(int remainingAtt)
        {
            this.showingPasswordAttempts = true;
            this.attemptLabel.Dispatcher.Invoke((Action)(() =>
            {
                this.attemptLabel.Content = string.Format(SecLocString.getString("password_input_attempts_remaining"), remainingAtt);
                this.infoLabel.Visibility = System.Windows.Visibility.Visible;
                this.attemptLabel.Visibility = System.Windows.Visibility.Visible;
                this.progress.Visibility = Visibility.Hidden;
                CoverView.removeFromView(this.Content);
            }));
        }

        /// <summary>
        /// Cancel goes to the back action for the current mode: some modes go through their
        /// controller, and others go straight to EditAccountOverview or MoreTab. Both new-password
        /// modes share one branch and pass mode on, so the controller can tell which step was
        /// cancelled.
        /// </summary>
        public void cancelClicked(object sender, RoutedEventArgs e)
        {
            switch (mode)
            {
                case ENTER_PASS_LOGIN:
                    {
                        if (AuthenticationAccessPassChooser.getInstance() != null)
                        {
                            AuthenticationAccessPassChooser.getInstance().backClicked();
                            break;
                        }
                        break;
                    }
                case ENTER_PASS_CHANGE_PERSONAL_DATA:
                    {
                        EditAccountOverview.getInstance().backFromMail(false);
                        break;
                    }
                case ENTER_PASS_CHANGE_KEY_PAIR:
                    {
                        if (RegenerateKeypairController.getInstance() != null)
                        {
                            RegenerateKeypairController.getInstance().backClicked();
                        }
                        break;
                    }
                case ENTER_OLD_PASS_CHANGE:
                    {
                        EditAccountOverview.getInstance().backFromPassword(false);
                        break;
                    }
                case ENTER_NEW_PASS_CHANGE:
                case ENTER_NEW_PASS_2_CHANGE:
                    {
                        ChangePasswordController.getInstance().backClicked(mode);
                        break;
                    }

                case ENTER_PASS_RESTORATION:
                    {
                        EditAccountOverview.getInstance().backFromRestoration();
                        break;
                    }
                case ENTER_PASS_DEVICES:
                    {
                        EditAccountOverview.getInstance().backFromDevices();
                        break;
                    }
                case ENTER_PASS_SHOW_SESSIONS:
                    {
                        MoreTab.MoreTab.getInstance().backFromRemoteLogout();
                        break;
                    }
            }
        }

        /// <summary>
        /// A successful check is forwarded only for the restoration, old password, devices and
        /// sessions modes; for login, personal data, key pair and both new password modes, this
        /// method does nothing.
        /// </summary>
        public void passwordVerified()
        {
            switch (mode)
            {
                case ENTER_PASS_RESTORATION:
                    if (RestorationSettingsController.getInstance() != null)
                    {
                        RestorationSettingsController.getInstance().passwordVerified();
                    }
                    break;
                case ENTER_OLD_PASS_CHANGE:
                    if (ChangePasswordController.getInstance() != null)
                    {
                        ChangePasswordController.getInstance().passwordVerified();
                    }
                    break;
                case ENTER_PASS_DEVICES:
                    {
                        if (DevicesOfIDController.getInstance() != null)
                        {
                            DevicesOfIDController.getInstance().passwordVerified();
                        }
                        break;
                    }
                case ENTER_PASS_SHOW_SESSIONS:
                    {
                        if (RemoteLogoutController.getInstance() != null)
                        {
                            RemoteLogoutController.getInstance().passwordVerified();
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Only the minimum length is checked here, and a minimum of 0 or less turns the check off.
        /// For example, with a minimum of 8, a 6-character password returns false; with a minimum
        /// of 0, even an empty string returns true.
        /// </summary>
        public bool isPasswordValid(string passw)
        {
            int minimumLength = AppProperties.intValueForKey("ellebexid_password_minimum_length_chars");
            if (minimumLength > 0 && passw.Length < minimumLength)
            {
                return false;
            }
            return true;
        }

        private void onLoaded(object sender, RoutedEventArgs e)
        {
            // register keyboard 'enter' event, in place of the one registered before
            this.CommandBindings.Clear();
            // The Clear above also removes any other command bindings on this control. Loaded can
            // fire again when the control is shown again, and this setup then runs each time.
            RoutedCommand command = new RoutedCommand();
            command.InputGestures.Add(new KeyGesture(Key.Return));
            this.CommandBindings.Add(new CommandBinding(command, nextClicked));
            // Focus goes to the password box so that typing and Enter work without a click first.
            Keyboard.Focus(passwordBox);

            // The shared MainView buttons are set to Next and Cancel each time the control loads.
            MainView.getInstance().showPositiveButton(true, false, SecLocString.getString("common_button_next"));
            MainView.getInstance().showNegativeButton(true, SecLocString.getString("common_button_cancel"));
        }
    }
}

/*
 * Shows and changes the account restoration setting of one identity after the user proves the
 * password. showRestoration asks for the password, and verifyPassword decrypts the private key and
 * has the server verify it. passwordVerified then fetches the current restoration code, and the
 * result picks the view: RestorationSettingsActivated with the code, or RestorationSettings when
 * none is set. enableRestorationAtServer switches the setting, and its result swaps between these
 * two views. When the server lacks an e-mail address, a dialog leads to the e-mail editor, and
 * backFromMail retries enabling after a save.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BrariTro.CoreClasses.Cryptography;
using BrariTro.Messages;
using BrariTro.Model;
using BrariTro.Network;
using BrariTro.Tabs.EditAccountTab;

namespace BrariTro.Controller
{
    class RestorationSettingsController: IdentityAccessController
    {

        /// <summary>
        /// Set to the most recently created controller and returned by getInstance.
        /// </summary>
        private static RestorationSettingsController instance;

        private String password;

        /// <summary>
        /// The missing-e-mail dialog, kept so getMail can close it.
        /// </summary>
        private CustomMessageBox messageBox;
        /// <summary>
        /// The RestorationSettings view shown when the e-mail editor opened, which backFromMail
        /// puts back.
        /// </summary>
        private RestorationSettings viewBeforeMail;



//  -------- Begin

        public RestorationSettingsController(MobileAuthAccount account)
        {
            Log.write("Creating RestorationSettingsController for " + account.getUserID() + " on " + account.getHostAddress() + ":" + account.getPortNumber());
            // The account is kept in identity for every later request.
            identity = account;
            instance = this;
        }

        public void showRestoration(Object pcontainer)
        {
            Log.write("Showing RestorationSettingsController View");
            // The container must be a ContentControl or the cast throws; its earlier content is
            // kept in viewBefore.
            container = (ContentControl)pcontainer;
            viewBefore = container.Content;
            startPasswordInputForIdentity();
        }

        void startPasswordInputForIdentity()
        {
            startPasswordInput((int)IdentityAccessSource.kRestorationRequest, identity.isPasscodeNumeric(), identity.getUserID(), identity.getNumericPasscodeLength(), false, null);
        }

        public static RestorationSettingsController getInstance()
        {
            return instance;
        }



//  -------- Verify Password

        public void verifyPassword(String pass)
        {
            // The password and key are stored even when decryption fails. The key is passed to
            // each later request through setPrivateKey.
            BrariTro.CoreClasses.Cryptography.CryptoLib.SecPrivateKeyRSA sprivKey = identity.decryptPrivateKey(pass);
            this.password = pass;
            this.privateKey = sprivKey;

            // With a null key no request is sent, serverAPI is cleared and the password asked again.
            if (sprivKey != null)
            {
                serverAPI = newServerAPIForIdentity(identity);
                serverAPI.setPrivateKey(sprivKey);

                serverAPI.verifyPrivateKeyOfIdentity(identity);
            }
            else
            {
                serverAPI = null;
                showWrongPassword();
            }
        }

        public void passwordVerified()
        {
            // Runs after the server has accepted the key.
            getRestorationCodeFromServer();
        }



//  -------- get restoration

        void getRestorationCodeFromServer()
        {
            // A new API object is made for each request, and each is given the verified key.
            serverAPI = newServerAPIForIdentity(identity);
            serverAPI.setPrivateKey(privateKey);

            serverAPI.getRestorationCodeForIdentity(identity);
        }

        public override void getRestorationCodeResult(ElleBexIDApi api, ResultCodeMsg.ResultCode resultCode, String restorationCode)
        {
            Log.write("RestorationSettingsController getRestorationCodeResult: " + resultCode.ToString());
            // There are three outcomes. A code means restoration is on, and the activated view
            // shows it. kResultNoRestorationCodeSet means it is off, and the settings view is
            // shown. Anything else shows an alert and leaves the screen.
            if (resultCode == ResultCodeMsg.ResultCode.kResultOK)
            {
                container.Dispatcher.Invoke(new Action(() =>
                {
                    RestorationSettingsActivated controller = new RestorationSettingsActivated();
                    container.Content = controller;
                    controller.restorationCode.Text = restorationCode;
                    controller.userIDField.Text = string.Format(SecLocString.getString("restoration_is_enabled"), identity.userID);
                }));
            }
            else if (resultCode == ResultCodeMsg.ResultCode.kResultNoRestorationCodeSet)
            {
                container.Dispatcher.Invoke(new Action(() =>
                {
                    RestorationSettings controller = new RestorationSettings();
                    container.Content = controller;
                }));
            }
            else
            {
                UIHelper.showStandardAlertWithTitle(ElleBexIDMessages.messagesTitleForResultCode(resultCode),
                    ElleBexIDMessages.messageContentForResultCode(resultCode));
                backClicked();
            }
        }



//  -------- enable restoration

        public void enableRestorationAtServer(Boolean enable)
        {
            Log.write("RestorationSettingsController enableRestorationAtServer: " + enable.ToString());
            // enable true is sent from RestorationSettings and false from
            // RestorationSettingsActivated, and the casts require the container to hold that view
            // or they throw. The view is covered and shows progress until enableRestorationResult
            // uncovers it.
            if (enable)
            {
                container.Dispatcher.Invoke(new Action(() =>
                {
                    ((RestorationSettings)container.Content).progress.Visibility = Visibility.Visible;
                    ((RestorationSettings)container.Content).toggleButtons(false);
                    GUI.CoverView.coverView(((RestorationSettings)container.Content).Content);
                }));
            }
            else
            {
                container.Dispatcher.Invoke(new Action(() =>
                    {
                        ((RestorationSettingsActivated)container.Content).progress.Visibility = Visibility.Visible;
                        GUI.CoverView.coverView(((RestorationSettingsActivated)container.Content).Content);
                    }
                ));
            }

            // The request goes out after Invoke has returned, so the cover is in place before any
            // answer arrives.
            serverAPI = newServerAPIForIdentity(identity);
            serverAPI.setPrivateKey(privateKey);

            serverAPI.enableRestorationForIdentity(identity, enable);
        }

        public override void enableRestorationResult(ElleBexIDApi api, ResultCodeMsg.ResultCode resultCode, String restorationCode)
        {
            Log.write("RestorationSettingsController enableRestorationResult: " + resultCode.ToString());
            // The server is marked available first, whatever the result code.
            server.setState(IdentityServer.IdentityServerState.ServerStateAvailable);
            if (resultCode == ResultCodeMsg.ResultCode.kResultOK)
            {
                // On success, a null code means restoration was turned off and a code means it was
                // turned on; for example, enabling returns the new code, which goes into the
                // activated view.
                if (restorationCode == null)
                {
                    container.Dispatcher.Invoke(new Action(() =>
                    {
                        ((RestorationSettingsActivated)container.Content).progress.Visibility = Visibility.Hidden;
                        GUI.CoverView.removeFromView((RestorationSettingsActivated)container.Content);
                        RestorationSettings controller = new RestorationSettings();
                        container.Content = controller;
                    }));
                }
                else
                {
                    container.Dispatcher.Invoke(new Action(() =>
                    {
                        ((RestorationSettings)container.Content).progress.Visibility = Visibility.Hidden;
                        ((RestorationSettings)container.Content).toggleButtons(true);
                        GUI.CoverView.removeFromView((RestorationSettings)container.Content);
                        RestorationSettingsActivated controller = new RestorationSettingsActivated();
                        controller.restorationCode.Text = restorationCode;
                        controller.userIDField.Text = string.Format(SecLocString.getString("restoration_is_enabled"), identity.userID);
                        container.Content = controller;
                    }));
                }
            }
            else
            {
                // Enabling needs a known e-mail address. The dialog's extra button calls getMail,
                // and the OK button just closes it.
                if (resultCode == ResultCodeMsg.ResultCode.kResultEMailAddressMissing)
                {
                    container.Dispatcher.Invoke(new Action(() =>
                    {
                        ((RestorationSettings)container.Content).progress.Visibility = Visibility.Hidden;
                        ((RestorationSettings)container.Content).toggleButtons(true);
                        GUI.CoverView.removeFromView(((RestorationSettings)container.Content).Content);
                        messageBox = new CustomMessageBox();
                        messageBox.setText(SecLocString.getString("ellebexid_accountinfo_restorationcode_alert_message_noemailaddressknown"));
                        messageBox.setTitle(SecLocString.getString("ellebexid_accountinfo_restorationcode_alert_title_noemailaddressknown"));
                        messageBox.addButton(SecLocString.getString("enter_email_adress"), getMail);
                        messageBox.addOKButton();
                        messageBox.setStandardIcon();
                        messageBox.ShowDialog();
                    }));
                }
                else
                {
                    UIHelper.showStandardAlertWithTitle(ElleBexIDMessages.messagesTitleForResultCode(resultCode),
                        ElleBexIDMessages.messageContentForResultCode(resultCode));
                    // The view that sent the request takes input again.
                    container.Dispatcher.Invoke(new Action(() =>
                    {
                        // Either view may have sent the request, so the content type decides which
                        // one is uncovered.
                        if (container.Content is RestorationSettings)
                        {
                            ((RestorationSettings)container.Content).progress.Visibility = Visibility.Hidden;
                            ((RestorationSettings)container.Content).toggleButtons(true);
                            GUI.CoverView.removeFromView(((RestorationSettings)container.Content).Content);
                        }
                        else
                        {
                            ((RestorationSettingsActivated)container.Content).progress.Visibility = Visibility.Hidden;
                            GUI.CoverView.removeFromView(((RestorationSettingsActivated)container.Content).Content);
                        }
                    }));
                }

            }
        }



//  -------- Page changes

        private void getMail(object sender, RoutedEventArgs args)
        {
            Log.write("RestorationSettingsController getMail");
            // The settings view is saved before the e-mail editor replaces it in the same
            // container.
            container.Dispatcher.Invoke(new Action(() =>
            {
                viewBeforeMail = (RestorationSettings)container.Content;
            }));

            EditPersonalDataController controller = new EditPersonalDataController(identity);
            controller.showMailFromRestoration(container, privateKey);

            // The dialog is closed only after the editor has been shown.
            messageBox.Close();
        }

        public void backFromMail(Boolean saved)
        {
            Log.write("RestorationSettingsController backFromMail: " + saved.ToString());
            // After a save, the settings view comes back and enabling is retried at once; without
            // a save, the view just returns.
            if (saved)
            {
                container.Dispatcher.Invoke(new Action(() =>
                {
                    container.Content = viewBeforeMail;
                    // This already runs on the UI thread, so the Invoke inside
                    // enableRestorationAtServer runs inline and covers the view restored just
                    // above.
                    enableRestorationAtServer(true);
                }));
            }
            else
            {
                container.Dispatcher.Invoke(new Action(() =>
                {
                    container.Content = viewBeforeMail;
                }));
            }
        }

        public override void backClicked()
        {
            // Returns to the account overview.
            EditAccountOverview.getInstance().backFromRestoration();
        }
    }
}

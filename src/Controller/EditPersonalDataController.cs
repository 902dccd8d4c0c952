/*
 * Edits an account's contact e-mail, which lives on the server, and its description, which lives
 * only on the device. On the e-mail path the user either types the passcode, after which the key
 * is decrypted and the current personal data is fetched to fill the form, or arrives from
 * restoration with a key already supplied, which opens an empty form directly. Saving sends a new
 * PersonalUserData holding only the edited address. The result callback then closes the progress
 * display and returns to the account overview or the restoration settings, depending on how the
 * screen was entered. The description is written to local data without any server call.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BrariTro.CoreClasses.ASN._1;
using BrariTro.CoreClasses.Cryptography.CryptoLib;
using BrariTro.GUI;
using BrariTro.Messages;
using BrariTro.Model;
using BrariTro.Network;
using BrariTro.Tabs.EditAccountTab;
using BrariTro.Tabs.ElleBexIDTab;

namespace BrariTro.Controller
{
    class EditPersonalDataController : IdentityAccessController
    {
        private static EditPersonalDataController instance;

        /// <summary>
        /// Personal data last fetched from the server: set on a successful fetch and cleared when a
        /// save fails.
        /// </summary>
        private PersonalUserData accountInfo;

        /// <summary>
        /// Chooses which screen receives back and save results: the account overview when false,
        /// the restoration settings when true.
        /// </summary>
        private bool fromRestoration = false;

        public EditPersonalDataController(MobileAuthAccount account)
        {
            Log.write("Creating EditPersonalDataController for " + account.getUserID() + " on " + account.getHostAddress() + ":" +
                     account.getPortNumber());

            identity = account;
            instance = this;
        }
        public void showMail(Object container1)
        {
            Log.write("Showing Mail View");
            // Reset here because the same controller may have been used earlier from restoration.
            fromRestoration = false;
            container = (ContentControl)container1;
            viewBefore = container.Content;
            startPasswordInputForIdentity();
        }
        public void showMailFromRestoration(Object container1, SecPrivateKeyRSA keyFromRestoration)
        {
            Log.write("Showing Mail View from Restore");
            // The restoration flow already holds the decrypted key, so no passcode is asked for,
            // and the form opens without fetched data and with an empty address field.
            privateKey = keyFromRestoration;
            fromRestoration = true;
            container = (ContentControl)container1;
            viewBefore = container.Content;
            container.Dispatcher.Invoke(() =>
            {
                EditMail view = new EditMail();
                container.Content = view;
            });
        }
        public void showDescription(Object pcontainer)
        {
            Log.write("Showing Description View");
            container = (ContentControl)pcontainer;
            viewBefore = container.Content;
            container.Dispatcher.Invoke(() =>
            {
                EditDescription view = new EditDescription();
                // The current description is read from the local account, not from the server.
                view.descriptionField.Text = identity.getAccountDescription();
                container.Content = view;
            });
        }
        public void showEditPersonalDataActivity()
        {
            Log.write("EditPersonalDataController showEditPersonalDataActivity");
            container.Dispatcher.Invoke(() =>
            {
                EditMail view = new EditMail();
                // accountInfo must already be set; personalDataResult sets it just before calling
                // this method.
                view.mailField.Text = accountInfo.getEmailAddress();
                container.Content = view;
            });
        }
        /// <summary>
        /// A password that does not open the key is refused here. Otherwise the decrypted key goes
        /// straight into the personal-data request. A rejected key comes
        /// back through authenticationFailedWithResult, which the base class routes to
        /// privateKeyVerifiedWithResult for this task.
        /// </summary>
        public void verifyPassword(string thePassword)
        {
            privateKey = identity.decryptPrivateKey(thePassword);
            if (privateKey == null)
            {
                showWrongPassword();
                return;
            }
            serverAPI = newServerAPIForIdentity(identity);
            serverAPI.setPrivateKey(privateKey);
            serverAPI.getUserDataForIdentity(identity);
        }
        public void startPasswordInputForIdentity()
        {
            startPasswordInput(PasswordInput.ASK_FOR_PERSONAL_DATA_ACCESS, identity.isPasscodeNumeric(), identity.getUserID(),
                              identity.getNumericPasscodeLength(), false, null);
        }
        public static EditPersonalDataController getInstance()
        {
            return instance;
        }

        public void saveInformationsOnServer()
        {
            // A fresh API object is built with the key from verifyPassword or from restoration.
            serverAPI = newServerAPIForIdentity(identity);
            serverAPI.setPrivateKey(privateKey);
            // Runs on the UI thread because the address is read from the EditMail currently in the
            // container; any other content makes the cast throw.
            container.Dispatcher.Invoke(() =>
            {
                // Only the e-mail address is set on the data sent to the server.
                PersonalUserData currentUserData = new PersonalUserData();
                currentUserData.setEmailAddress(((EditMail)container.Content).mailField.Text);
                serverAPI.saveUserData(currentUserData, identity);
                ((EditMail)container.Content).showProgress();
            });

        }

        public override void personalDataResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode,
           PersonalUserData thePersonalData)
        {
            Log.write("EditPersonalDataController personalDataResult: " + resultCode.ToString());
            // The server is marked available first; only kResultOK stores the data and opens the
            // form.
            identity.getServer().setState(IdentityServer.IdentityServerState.ServerStateAvailable);
            if (resultCode == ResultCodeMsg.ResultCode.kResultOK)
            {
                accountInfo = thePersonalData;
                showEditPersonalDataActivity();
            }

        }

        public override void saveAccountInfoResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode)
        {
            Log.write("EditPersonalDataController saveAccountInfoResult: " + resultCode.ToString());
            // Everything here runs on the UI thread because it touches the EditMail controls.
            // Progress and its cover are removed before any outcome is shown.
            container.Dispatcher.Invoke(() =>
            {
                ((EditMail)container.Content).progress.Visibility = Visibility.Hidden;
                CoverView.removeFromView(((EditMail)container.Content).Content);
                identity.getServer().setState(IdentityServer.IdentityServerState.ServerStateAvailable);
                if (resultCode == ResultCodeMsg.ResultCode.kResultOK)
                {
                    // After a successful save the user returns to where the flow began: the
                    // account overview with a success message, or the restoration settings.
                    if (!fromRestoration)
                    {
                        EditAccountOverview.getInstance().backFromMail(true);
                        MainView.getInstance().showSuccess(SecLocString.getString("email_updated"));
                    }
                    else
                    {
                        RestorationSettingsController.getInstance().backFromMail(true);
                    }
                }
                else
                {
                    // The cached data is dropped, the server's error is shown, and the account
                    // overview receives backFromMail(false).
                    accountInfo = null;
                    UIHelper.showStandardAlertWithTitle(ElleBexIDMessages.messagesTitleForResultCode(resultCode),
                      ElleBexIDMessages.messageContentForResultCode(resultCode));
                    EditAccountOverview.getInstance().backFromMail(false);
                }
            });
        }

        public void saveDescription()
        {
            container.Dispatcher.Invoke(() =>
            {
                // setAccountDescription changes only the in-memory account, so writeData is needed
                // to persist the new description.
                string desc = ((EditDescription)container.Content).descriptionField.Text;
                identity.setAccountDescription(desc);
                MobileAuthData.getInstance().writeData();
                EditAccountOverview.getInstance().backFromDescription(true);
                MainView.getInstance().showSuccess(SecLocString.getString("description_updated"));
            });
           
        }
        /// <summary>
        /// Routes the same way as a successful save, but passes false instead of true.
        /// </summary>
        public override void backClicked()
        {
            if (fromRestoration == false)
            {
                EditAccountOverview.getInstance().backFromMail(false);
            }
            else
            {
                RestorationSettingsController.getInstance().backFromMail(false);
            }
        }

    }
}

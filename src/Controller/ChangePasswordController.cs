/*
 * Walks the user through changing the passcode that encrypts the account's private key, as a
 * series of PasswordInput screens in one container. The old passcode must decrypt the stored key,
 * and the server must then accept that key; only after that is the new passcode asked for, and
 * then asked for again. When both entries match, the same decrypted key is stored again under the
 * new passcode. Back navigation moves between the old- and new-passcode screens, and the
 * controller constructed last is reachable through a static instance.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BrariTro.CoreClasses.ASN._1;
using BrariTro.CoreClasses.Cryptography.CryptoLib;
using BrariTro.GUI;
using BrariTro.Messages;
using BrariTro.Model;
using BrariTro.Tabs.EditAccountTab;
using BrariTro.Tabs.ElleBexIDTab;

namespace BrariTro.Controller
{

    /*
       Mode = 2 = ask for old password
       Mode = 3 = enter new password
       Mode = 4 = repeat new password
       */
    class ChangePasswordController : IdentityAccessController
    {
        /// <summary>
        /// Overwritten by every constructor, so getInstance returns the controller created most
        /// recently.
        /// </summary>
        private static ChangePasswordController instance;

        private string password;
        private string newPassword;
        private string rePassword;

        public ChangePasswordController(MobileAuthAccount account)
        {
            Log.write("Creating ChangePasswordController for " + account.getUserID() + " on " + account.getHostAddress() + ":" +
            account.getPortNumber());

            this.identity = account;
            instance = this;
        }

        public void showChangePassword(Object container1)
        {
            Log.write("Showing Change Password View");

            container = (ContentControl)container1;
            // Captured before the first password screen replaces it, so closePasswordInput in the
            // base class can put the previous view back.
            viewBefore = container.Content;
            startOldPasswordInput();
        }

        public void startOldPasswordInput()
        {
            Log.write("ChangePasswordController: startOldPasswordInput");

            startPasswordInput(PasswordInput.ASK_FOR_OLD_PASSWORD,
                identity.isPasscodeNumeric(),
                identity.getUserID(),
                identity.getNumericPasscodeLength(),
                false,
                null);
        }

        public static ChangePasswordController getInstance()
        {
            return instance;
        }

        public void verifyPassword(string pass)
        {
            // decryptPrivateKey yields null when the passcode does not open the key; in that case
            // the wrong-password alert is shown and the user stays on the same screen.
            SecPrivateKeyRSA privateKey = identity.decryptPrivateKey(pass);
            this.password = pass;
            this.privateKey = privateKey;
            if (privateKey != null)
            {
                // Decrypting locally is not enough: the server also checks the key, and its answer
                // comes back through the base class callbacks.
                serverAPI = newServerAPIForIdentity(identity);
                serverAPI.setPrivateKey(privateKey);
                serverAPI.verifyPrivateKeyOfIdentity(identity);
            }
            else
            {
                Log.write("ChangePasswordController : verifyPassword assumedPrivateKey == null");
                showWrongPassword();
            }
        }
        /// <summary>
        /// Step-level back for the multi-step flow. From the new-passcode screen it returns to the
        /// old-passcode screen; from any other mode, such as the repeat screen, it returns to the
        /// new-passcode screen.
        /// </summary>
        public void backClicked(int mode)
        {
            Log.write("ChangePasswordController: backClicked for mode=" + mode);

            if (mode == PasswordInput.ASK_FOR_NEW_PASSWORD)
            {
                startPasswordInput(PasswordInput.ASK_FOR_OLD_PASSWORD,
                    identity.isPasscodeNumeric(),
                    identity.getUserID(),
                    identity.getNumericPasscodeLength(),
                    false,
                    null);

            }
            else
            {
                startPasswordInput(PasswordInput.ASK_FOR_NEW_PASSWORD,
                    identity.isPasscodeNumeric(),
                    identity.getUserID(),
                    identity.getNumericPasscodeLength(),
                    false,
                    null);
            }
        }

        /// <summary>
        /// Leaves the whole flow and returns to the account overview, passing false to
        /// backFromRegenerate.
        /// </summary>
        public override void backClicked()
        {
            EditAccountOverview.getInstance().backFromRegenerate(false);
        }

        public void passwordVerified()
        {
            Log.write("ChangePasswordController: passwordVerified");
            startPasswordInput(PasswordInput.ASK_FOR_NEW_PASSWORD,
                identity.isPasscodeNumeric(),
                identity.getUserID(),
                identity.getNumericPasscodeLength(),
                false,
                null);
        }

        public void newPasswordEntered(string password)
        {
            Log.write("ChangePasswordController: newPasswordEntered");
            // Kept until the repeated entry arrives, which is then compared against it.
            newPassword = password;
            startPasswordInput(PasswordInput.ASK_FOR_REPEATED_NEW_PASSWORD,
                identity.isPasscodeNumeric(),
                identity.getUserID(),
                identity.getNumericPasscodeLength(),
                false,
                null);
        }
        public void rePasswordEntered(string password)
        {
            Log.write("ChangePasswordController: rePasswordEntered");
            rePassword = password;
            // Example: new "1234" and repeat "1243" fail the comparison, so the new-passcode
            // screen is shown again with the did-not-match notice and both entries start over.
            if (newPassword.Equals(rePassword))
            {
                // The old encrypted copy is removed first. The key, still held decrypted from
                // verifyPassword, is then saved encrypted with the new passcode.
                identity.deletePrivateKey();
                identity.savePrivateKey(privateKey, newPassword);
                EditAccountOverview.getInstance().backFromPassword(true);
                MainView.getInstance().showSuccess(SecLocString.getString("password_changed"));
            }
            else
            {
                startPasswordInput(PasswordInput.ASK_FOR_NEW_PASSWORD,
                    identity.isPasscodeNumeric(),
                    identity.getUserID(),
                    identity.getNumericPasscodeLength(),
                    true,
                    null);
            }
        }
    }
}

/*
 * Runs a WPF wizard that either creates a new identity on an identity server or restores one, by
 * swapping controls inside the shared container and reacting to result callbacks. Create goes
 * through server address (only when no server is set), user ID and password, then a progress view
 * that registers and saves; restore goes through user ID, backup code, an optional mail code and
 * password before the same register and save steps. Key generation starts on a worker task once a
 * user ID view opens. The keyCreated flag decides whether the password step or the key-generation
 * continuation calls registerNewIdentityOnServer, so registration starts only when both the key
 * and the password are ready. State for one run sits in instance fields (mode, user name,
 * password, key pair, restoration data), and control changes go through
 * container.Dispatcher.Invoke, which runs them synchronously on the container's thread.
 */
using System;
using System.Linq;

using BrariTro.Messages;
using BrariTro.Model;
using BrariTro.Network;
using BrariTro.Tabs.CreateRestoreID;
using BrariTro.CoreClasses;
using BrariTro.CoreClasses.Cryptography.CryptoLib;

using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BrariTro.Tabs.ElleBexIDTab;

namespace BrariTro.Controller
{
    /// <summary>
    /// Extends IdentityServerClientController, whose server and serverAPI fields it sets and whose
    /// callback methods it overrides to move the wizard on. One object serves both modes. The
    /// restore field, set by showAssistant or showRestoreAssistant, decides which view classes and
    /// branches the shared callbacks use. Every handler that casts container.Content assumes the
    /// matching view is showing; if a different view is showing, the cast throws.
    /// </summary>
    public class RegisterNewIdentityAssistant : IdentityServerClientController
    {
        //The outest container
        public ContentControl container = null;

        /// <summary>
        /// Steps that goToView can switch to. Every value except VIEW_BEFORE builds a new control,
        /// and VIEW_BEFORE (-1) puts back the content captured when the wizard opened. The RES_
        /// values belong to the restore flow, the others to creation, and the restore flow reuses
        /// REGISTER_VIEW for its last step.
        /// </summary>
        public enum VIEW {VIEW_BEFORE=-1, SERVER_VIEW, USER_VIEW, PASSWORD_VIEW, REGISTER_VIEW, 
            RES_USER, RES_CODE, RES_MAIL, RES_PASSWORD};


        /// <summary>
        /// Content of the container at the moment showAssistant or showRestoreAssistant ran. It is
        /// put back on cancel, when saveIdentity finishes, and on registration or restoration
        /// failures, so the wizard leaves none of its own controls in the container.
        /// </summary>
        private object viewBefore;


        //user
        private string username;
        /// <summary>
        /// Meaning depends on the mode. When creating, true means the server reported the user ID
        /// as free; when restoring, true means the ID exists. Every failed check resets it to
        /// false.
        /// </summary>
        private bool usernameVerified;
        /// <summary>
        /// Set by isPasswordValid and again by the next handlers once both entries match.
        /// saveIdentity uses it to protect the private key, so it must hold the final password
        /// before a successful registration result arrives.
        /// </summary>
        private string password;

        //keypair
        private int keyID = 0;
        /// <summary>
        /// keyID gets a new random value each time a pair finishes, and rsakp holds that pair.
        /// registerNewIdentityOnServer and saveIdentity both read rsakp, so they depend on a
        /// finished, successful generation.
        /// </summary>
        private KeyPair rsakp = null;

        //the identity
        private MobileAuthAccount identity = null;

        /// <summary>
        /// Last constructed assistant, set in the constructor and returned by getInstance; null
        /// until the first one is built.
        /// </summary>
        private static RegisterNewIdentityAssistant instance = null;

        /// <summary>
        /// True when the wizard opened without a server and began at address entry. backClicked
        /// then returns from a user ID step to that entry instead of leaving the wizard.
        /// </summary>
        private bool onOtherServer= false;

        /// <summary>
        /// Set only by postGenerateKeyPairTask after a successful generation, and cleared when
        /// createKeyPair starts another one. The password handlers read it to decide whether to
        /// register now or leave that to the continuation.
        /// </summary>
        private bool keyCreated = false;

        /// <summary>
        /// Selects the restore flow. showAssistant sets it to false and showRestoreAssistant to
        /// true; testUserIDResult, didUpdateServerState, registerNewIdentityOnServer and
        /// saveIdentity branch on it.
        /// </summary>
        private bool restore = false;

        /// <summary>
        /// restorationCode is the backup code typed into the code view. mailRestorationCode is the
        /// one-time code from the mail view, which is sent only with the restore registration
        /// request.
        /// </summary>
        private string restorationCode = null;
        private string mailRestorationCode = null;
        /// <summary>
        /// Mirrors the last answer about the backup code: copied from codeCorrect on an OK reply
        /// and set to false on any error code.
        /// </summary>
        private bool restorationCodeVerified = false;

        /// <summary>
        /// Transaction ID and mail address returned by a correct backup code check. The ID goes
        /// into the restore registration request, and the address is handed out through
        /// getMailAddress.
        /// </summary>
        private string restorationTransactionID = null;
        private string mailAddress = null;

        /// <summary>
        /// Values from setSuggestedValues. A non-null user ID or restore code is filled in and
        /// submitted by itself when its view opens. Password and email are passed directly into the
        /// registration request in both modes.
        /// </summary>
        private string suggestedElleBexId = null;
        private string suggestedRestoreCode = null;
        private string suggestedPassword = null;
        private string suggestedEmail = null;

        /// <summary>
        /// Copied from the restoration check. When true, the mail view is skipped and
        /// registerNewIdentityOnServer sets the mail code itself before sending.
        /// </summary>
        private bool skipEmailOTP = false;

        /// <summary>
        /// When onStandardServer is true, the default identity server from MobileAuthData is set,
        /// so showAssistant skips the address step. Otherwise server keeps its current value, and
        /// the wizard asks for an address only if that value is null.
        /// </summary>
        public RegisterNewIdentityAssistant(bool onStandardServer)
        {
            Log.write("Creating RegisterNewIdentityAssistant " + (onStandardServer ? "on Standard Server": "not on Standard Server"));
            // Registering here means each newly built assistant replaces the previous one as the
            // object getInstance returns.
            instance = this;
            if (onStandardServer)
            {
                this.setServer(MobileAuthData.getInstance().getDefaultIdentityServer());
            }
        }

        /// <summary>
        /// Starts the create flow. container must be assigned first, since the view swap runs
        /// through its Dispatcher. With a known server it opens the user ID view and begins key
        /// generation at once, so the key can be ready by the password step.
        /// </summary>
        public void showAssistant()
        {
            Log.write("Showing Create Assistant in RegisterNewIdentityAssistant");
            restore = false;

            if (container==null)
            {
                Log.write("RegisterNewIdentityAssistant.showAssistant: container == null");
            }
            else if (container.Dispatcher==null)
            {
                Log.write("RegisterNewIdentityAssistant.showAssistant: container.Dispatcher == null");
            }

            if (container.Content == null)
            {
                Log.write("RegisterNewIdentityAssistant.showAssistant: container.Content == null");
            }
            // Invoke does not return until the lambda has run, so viewBefore and the first view
            // are in place when showAssistant returns.
            container.Dispatcher.Invoke(() =>
            {
                //store view before for returning to when cancelling
                viewBefore = container.Content;
				
                MainView.getInstance().setTitle(SecLocString.getString("create_assistant_title"));

                // No server yet means the address view comes first. Key generation then waits
                // until didUpdateServerState finds the entered server available.
                if (server == null){
                    onOtherServer = true;
                    RegIDServer vs = new RegIDServer();
                    container.Content = vs;
                }
                else{
                    onOtherServer = false;
                    RegIDUserID vu = new RegIDUserID();
                    container.Content = vu;
                    // Starts generation in the background. Because a user ID view is showing, the
                    // register-view block at the top of createKeyPair does nothing.
                    createKeyPair();

                    // A suggested ID is typed in and the view's next handler is run right away, so
                    // the user does not have to confirm it by hand.
                    if(suggestedElleBexId!=null){
                        vu.setUserName(suggestedElleBexId);
                        vu.nextClicked(null, null);
                    }
                }
            });


        }

        /// <summary>
        /// Same sequence as showAssistant, but with the restore flag set, a restore title and the
        /// ResID user view. Both modes register a new key pair with the server; restore adds the
        /// backup and mail codes to that request.
        /// </summary>
        public void showRestoreAssistant(){
            Log.write("Showing Restore Assistant in RegisterNewIdentityAssistant");
            restore = true;

            if (container == null)
            {
                Log.write("RegisterNewIdentityAssistant.showRestoreAssistant: container == null");
            }
            else if (container.Dispatcher == null)
            {
                Log.write("RegisterNewIdentityAssistant.showRestoreAssistant: container.Dispatcher == null");
            }

            if (container.Content == null)
            {
                Log.write("RegisterNewIdentityAssistant.showRestoreAssistant: container.Content == null");
            }
            container.Dispatcher.Invoke(() =>
            {
                //store view before for returning to when cancelling
                viewBefore = container.Content;
                MainView.getInstance().setTitle(SecLocString.getString("restore_assistant_title"));

                if (server == null){
                    onOtherServer = true;
                    RegIDServer vs = new RegIDServer();
                    container.Content = vs;
                }
                else{
                    onOtherServer = false;
                    ResIDUserID vu = new ResIDUserID();
                    container.Content = vu;
                    // Restore also needs a new pair, because registerNewIdentityOnServer sends
                    // rsakp's public key in both modes.
                    createKeyPair();

                    if (suggestedElleBexId != null)
                    {
                        vu.setUserName(suggestedElleBexId);
                        vu.nextClicked(null, null);
                    }
                }
            });

        }

        /// <summary>
        /// Replaces the server this assistant talks to. The constructor calls it, and calling it
        /// before showAssistant makes the wizard skip the address step.
        /// </summary>
        public void setServer(IdentityServer s)
        {
            Log.write("RegisterNewIdentityAssistant setServer: " + s.getServerAddressString());
            server = s;
        }

        /// <summary>
        /// Stores values that prefill the wizard; a null value leaves that step to the user. For
        /// the password and restore code, only whether they are set is logged, never their values.
        /// </summary>
        public void setSuggestedValues(string ellebexid, string password, string restorecode, string email){
            Log.write("Setting Suggested Values in RegisterNewIdentityAssistant. ElleBexID=" + ellebexid + " password "
                + (password != null ? "is set" : "is null") + " restorecode " + (restorecode != null ? "is set" : "is null") + " email="+email);

            this.suggestedElleBexId = ellebexid;
            this.suggestedPassword = password;
            this.suggestedRestoreCode = restorecode;
            this.suggestedEmail = email;
        }

        //check if maxIDs is reached
        public bool canRegisterNewIdentity()
        {
            // Example: with a limit of 5, four stored identities allow a fifth, and at five the
            // alert appears and false is returned. The extra hint is appended only when at least
            // one identity is disabled.
            int maxIDs = AppProperties.intValueForKey("ellebexid_maxids");
            if (MobileAuthData.getInstance().getIdentitiesCount() < maxIDs)
                return true;

            //Otherwise show error
            string message = SecLocString.getString("create_wizard_error_too_many_ids");
            if (MobileAuthData.getInstance().getDisabledIdentitiesCount() > 0)
                message = message + " " + SecLocString.getString("create_wizard_error_too_many_ids_hint");

            UIHelper.showStandardAlertWithTitle(SecLocString.getString("create_wizard_error_too_many_ids_title"), message);

            return false;
        }

        /// <summary>
        /// Rejects names shorter than four characters with an alert: "abc" fails, while "abcd"
        /// passes and is stored in username. No maximum length or character check is done here; the
        /// server test follows in the callers.
        /// </summary>
        private bool checkUserName(string user)
        {
            int minUserNameLen = 4;
            if (user.Length < minUserNameLen)
            {
                UIHelper.showStandardAlertWithTitle(SecLocString.getString("invalid_user_short_name"), string.Format(SecLocString.getString("the_user_short_name_must_consist_of_a_minimum_of_d_characters"), minUserNameLen));
                return false;
            }
            else
                username = user;

            return true;
        }

        //ELEMENT_USERNAME
        public void clickedNextOnUser()
        {

            Log.write("Clicked Next on User in RegisterNewIdentityAssistant");

            // Precondition: the container shows RegIDUserID, or the cast throws. The typed ID is
            // stored before the check, and an ID that passes is sent to the server. The next view
            // is chosen in testUserIDResult, not here.
            RegIDUserID v = (RegIDUserID)container.Content;
            username = v.userIDField.Text;
            if (checkUserName(username))
            {
                testUserID(username);
            }
            else //reenable button test ID and everything
            {
                // The view's progress is stopped and the field turned red, so the user can correct
                // the ID and press next again.
                container.Dispatcher.Invoke(() =>
                {
                        //stop progress
                        v.stopProgress();
                        v.userIDField.Foreground = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                });
            }
        }

        //ELEMENT_PASSWORD
        public void clickedNextOnPassword()
        {

            Log.write("Clicked Next on Password in RegisterNewIdentityAssistant");
            
            // Precondition: the password view is showing. isPasswordValid runs only when both
            // boxes match, because && stops at the first false test.
            RegIDPassword v = (RegIDPassword)container.Content;

            string password1 = v.passwordBox.Password;
            string password2 = v.rePasswordBox.Password;
            if (password1.Equals(password2) && isPasswordValid(password1))
            {
                this.password = password1;
                // goToView blocks until the register view is in place, so the casts to
                // RegIDRegister below find it.
                goToView(VIEW.REGISTER_VIEW);

                // If the key already exists, the create tick is shown and registration starts now.
                // Otherwise the create spinner runs, and postGenerateKeyPairTask starts
                // registration once it sees this register view.
                if (keyCreated)
                {

                    //show tick on createKey only
                    container.Dispatcher.Invoke(() =>
                            {
                                RegIDRegister vr = (RegIDRegister)container.Content;
                                vr.createImage.Source = new BitmapImage(new Uri("/Resources/Images/Icons/checkmark_small.png", UriKind.Relative));
                                vr.createImage.Visibility = Visibility.Visible;
                                vr.registerImage.Visibility = Visibility.Hidden;
                                vr.saveImage.Visibility = Visibility.Visible;

                                vr.createProgress.Visibility = Visibility.Hidden;
                                vr.registerProgress.Visibility = Visibility.Visible;
                                vr.saveProgress.Visibility = Visibility.Hidden;
                            });
                    registerNewIdentityOnServer();
                }
                else
                {
                    container.Dispatcher.Invoke(() =>
                            {
                                RegIDRegister vr = (RegIDRegister)container.Content;
                                vr.createImage.Visibility = Visibility.Hidden;
                                vr.registerImage.Visibility = Visibility.Visible;
                                vr.saveImage.Visibility = Visibility.Visible;

                                vr.createProgress.Visibility = Visibility.Visible;
                                vr.registerProgress.Visibility = Visibility.Hidden;
                                vr.saveProgress.Visibility = Visibility.Hidden;
                            });
                }
            }
            else
            {
                // messageContentForInvalidPassword picks the text: a mismatch first, otherwise the
                // configured length bounds.
                UIHelper.showStandardAlertWithTitle(messageTitleForInvalidPassword(), messageContentForInvalidPassword(password1, password2));

                container.Dispatcher.Invoke(() =>
                            {
                                v.passwordBox.Foreground = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                                v.rePasswordBox.Foreground = new SolidColorBrush(Color.FromRgb(255, 0, 0));

                            });
            }
        }

        //ELEMENT_CREATE_KEY
        public void createKeyPair()
        {
            // Cleared first, so a password step reached during generation waits for this new pair
            // instead of registering with an older one.
            keyCreated = false;
            // Only when the register view is already showing does the view reflect that a key is
            // being built; called from the user ID views, this block does nothing.
            if (container.Content is RegIDRegister){
                RegIDRegister rIDregister = (RegIDRegister)container.Content;
                rIDregister.createImage.Visibility = Visibility.Hidden;
                rIDregister.registerImage.Visibility = Visibility.Visible;
                rIDregister.saveImage.Visibility = Visibility.Visible;

                rIDregister.createProgress.Visibility = Visibility.Visible;
                rIDregister.registerProgress.Visibility = Visibility.Hidden;
                rIDregister.saveProgress.Visibility = Visibility.Hidden;
            }

            // The same property is read again for setKeyLength in registerNewIdentityOnServer, so
            // the stored length matches the generated key as long as the property does not change
            // in between.
            int bitLength = AppProperties.intValueForKey("ellebexid_rsakey_length_bits");


            // Generation runs on a worker task. The continuation receives task.Result, which is
            // the pair or null, because generateKeyPairTask catches exceptions itself. No
            // scheduler is passed to ContinueWith, so postGenerateKeyPairTask reaches the controls
            // through the Dispatcher.
            var task = Task<KeyPair>.Factory.StartNew(() => generateKeyPairTask(bitLength));
            task.ContinueWith((t)=>postGenerateKeyPairTask(task.Result));


        }

        //ELEMENT_KEY
        public KeyPair generateKeyPairTask(int bitLength)
        {
                // Any exception from RSAKeyGenerator is logged and becomes a null result, which
                // postGenerateKeyPairTask treats as a failed generation.
                try
                {                
                    RSAKeyGenerator keygenerator = new RSAKeyGenerator(bitLength);
                    return keygenerator.generateKeyPair();
                }
                catch (Exception)
                {
                    Log.write("RegisterNewIdentityAssistant : SecExceptionKey createKeyPair");
                    
                }
            return null;
        }

        //ELEMENT_KEY
        public void postGenerateKeyPairTask(KeyPair keyp)
        {

            // A null pair leaves keyCreated false, so neither this method nor the password
            // handlers start registration.
            if (keyp != null)
            {
                //notify when done
                keyID = new Random().Next();
                rsakp = keyp;

                // Set before switching to the UI thread, so a password handler running meanwhile
                // already sees the key as ready.
                this.keyCreated = true;

                container.Dispatcher.Invoke(() =>
                {
                    // Registration starts here only if the user has already reached the register
                    // view. If the user is still on an earlier view, the password handler starts
                    // it after seeing keyCreated.
                    if (container.Content is RegIDRegister){
                            RegIDRegister rIDregister = (RegIDRegister)container.Content;
                            rIDregister.createImage.Source = new BitmapImage(new Uri("/Resources/Images/Icons/checkmark_small.png", UriKind.Relative));
                            rIDregister.createImage.Visibility = Visibility.Visible;
                            rIDregister.registerImage.Visibility = Visibility.Hidden;
                            rIDregister.saveImage.Visibility = Visibility.Visible;

                            rIDregister.createProgress.Visibility = Visibility.Hidden;
                            rIDregister.registerProgress.Visibility = Visibility.Visible;
                            rIDregister.saveProgress.Visibility = Visibility.Hidden;

                            registerNewIdentityOnServer();
                    }

                });

            }
            else
            {
                Log.write("RegisterNewIdentityAssistant : Key generation failed");
            }
        }

        //ELEMENT_REGISTER
        public void registerNewIdentityOnServer()
        {
            // Builds the local account from shared data: the next free account ID, the current
            // server, a new device ID, and the key ID and length of the generated pair. It needs
            // rsakp, so it may only run after a generation succeeded.
            identity = new MobileAuthAccount();

            identity.setAccountID(MobileAuthData.getInstance().getNextAvailableAccountID());
            identity.setServer(server);
            identity.setAccountDescription(SecLocString.getString("create_wizard_account_description"));
            identity.setDeviceID(MobileAuthData.getInstance().generateDeviceID());
            identity.setEnabled(true);
            identity.setKeyEncryptionFormat(MobileAuthAccount.KeyEncryptionFormat.AES256PBKDF2EncryptionFormat);
            identity.setKeyID(keyID);
            identity.setKeyLength(AppProperties.intValueForKey("ellebexid_rsakey_length_bits"));
            identity.setUserID(this.username);
            identity.assignDeviceName();

            // The public part is rebuilt from modulus and exponent, and its encoding is the byte
            // array sent to the server as modExp.
            CoreClasses.Cryptography.CryptoLib.RSAPublicKey pubkey = new CoreClasses.Cryptography.CryptoLib.RSAPublicKey(rsakp.getPublic().getModulus(), rsakp.getPublic().getExponent());
            byte[] modExp = pubkey.getEncoded();

            byte[] restoration = null; //do not send restoration code for registration

            // Unlike testUserID, which uses an API built for the bare server, this request uses an
            // API built for the new identity. That API is kept in serverAPI and receives the
            // private key before the request goes out.
            serverAPI = newServerAPIForIdentity(identity); //api is used for first connection to server
            //update the private key for encypted authentication
            serverAPI.setPrivateKey(rsakp.getPrivate());

            if (skipEmailOTP)
            {
                //mock that the user has correctly used the code from email...
                this.mailRestorationCode = "";
            }

            // Restore sends the transaction ID and mail code gathered in the restore steps, while
            // create sends null for both. In both modes the suggested password and email from
            // setSuggestedValues are passed; the password typed in the wizard is used later by
            // saveIdentity.
            if (restore)
            {
                serverAPI.registerIdentity(identity, modExp, restoration, this.restorationTransactionID, this.mailRestorationCode, identity.getDeviceName(), this.suggestedPassword, this.suggestedEmail);
            }
            else
            {
                serverAPI.registerIdentity(identity, modExp, restoration, null, null, identity.getDeviceName(), this.suggestedPassword, this.suggestedEmail);
            }

        }

        //ELEMENT_REGISTER_RESULT
        public override void registerIdentityResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode, uint deviceIndex, string restoreCode)
        {
            Log.write("RegisterNewIdentityAssistant: Result code registerIdentityResult." + resultCode.ToString());
            // The base handleResultCode runs first for every result code, before the branches
            // below.
            handleResultCode(resultCode, false);

            if (resultCode == ResultCodeMsg.ResultCode.kResultOK)
            {
                if (deviceIndex == 0)
                {
                    identity.setDeviceIndex(0);
                }
                else
                {
                    identity.setDeviceIndex(deviceIndex);
                }

                // Marks registration as done and shows the save spinner. Invoke finishes before
                // saveIdentity starts.
                container.Dispatcher.Invoke(() =>
                        {
                            RegIDRegister rIDregister = (RegIDRegister)container.Content;
                            rIDregister.registerImage.Source = new BitmapImage(new Uri("/Resources/Images/Icons/checkmark_small.png", UriKind.Relative));
                            rIDregister.registerImage.Visibility = Visibility.Visible;
                            rIDregister.saveImage.Visibility = Visibility.Hidden;

                            rIDregister.registerProgress.Visibility = Visibility.Hidden;
                            rIDregister.saveProgress.Visibility = Visibility.Visible;

                        });

                //if registration is successful, save the identity
                saveIdentity();

                // The backup code from the server is shown only after the identity has been saved.
                if (restoreCode != null)
                {
                    Log.write("RegisterNewIdentityAssistant: Received RestoreCode from Server. Showing it to user.");
                    UIHelper.showStandardAlertWithTitle("Backup Code", "This is your Backup Code: " + restoreCode + "\n\nPlease write down this code and keep it save. You will need this code to restore your identity on another device if you lose this one.");
                }
            }
            else
            {
                string content = null;


                // For kResultCRAuthenticationFailed and all other codes, only the common alert
                // below appears. For kResultRestorationCodeWrong, a dedicated alert and a return
                // to the previous view come first, and the common alert still follows.
                switch (resultCode)
                {
                    case ResultCodeMsg.ResultCode.kResultCRAuthenticationFailed:
                        content = SecLocString.getString("the_server_could_not_verify_the_validity_of_the_key_pair_");
                        break;
                    case ResultCodeMsg.ResultCode.kResultRestorationCodeWrong:
                        content = SecLocString.getString("wrong_restoration_text");
                        UIHelper.showStandardAlertWithTitle(SecLocString.getString("wrong_restoration"), content);
						goToView(VIEW.VIEW_BEFORE);
                        break;
                    default:
                        content = ElleBexIDMessages.messageContentForResultCode(resultCode);
                        break;
                }

                UIHelper.showStandardAlertWithTitle(SecLocString.getString("could_not_create_ellebex_id"), content);


                //If registration fails, switch back to view before and discard our identity
                container.Dispatcher.Invoke(() =>
                {
                        // The half-built identity is dropped here; in this class only saveIdentity
                        // adds it to MobileAuthData.
                        container.Content = viewBefore;
                });

                Log.write("RegisterNewIdentityAssistent : Creating account failed: " + content);
            }

        }

        /// <summary>
        /// Order matters: the account is added and written out before its private key is stored
        /// under the wizard password. When the dispatcher block runs, the container must still show
        /// RegIDRegister.
        /// </summary>
        public void saveIdentity()
        {
            //add new identity to
            MobileAuthData.getInstance().addIdentity(identity);
            MobileAuthData.getInstance().writeData();
            identity.savePrivateKey(rsakp.getPrivate(), password);

            Log.write("RegisterNewIdentityAssistant : Identity saved");

            // Restoring viewBefore ends the wizard. The account list is refreshed so the new entry
            // appears, and showCreationSuccessful gets restore so it can tell a restored identity
            // from a new one.
            container.Dispatcher.Invoke(() =>
                    {
                        RegIDRegister rIDregister = (RegIDRegister)container.Content;
                        rIDregister.saveImage.Source = new BitmapImage(new Uri("/Resources/Images/Icons/checkmark_small.png", UriKind.Relative));
                        rIDregister.saveImage.Visibility = Visibility.Visible;
                        rIDregister.saveProgress.Visibility = Visibility.Hidden;
                        //switch back to view before
                        container.Content = viewBefore;
                        //refresh ElleBexID Tab and change to it
                        AccountList.getInstance().refreshList();
                        MainView.getInstance().changeTab((int)MainView.TAB.ELLEBEXID_TAB);

                        AccountList.getInstance().showCreationSuccessful(restore);
                    });
        }

        /// <summary>
        /// Title for the alert shown when a password step fails; it pairs with
        /// messageContentForInvalidPassword.
        /// </summary>
        public static string messageTitleForInvalidPassword()
        {
            return SecLocString.getString("invalid_password");
        }

        /// <summary>
        /// Picks the text without testing the length itself. Entries that differ get the not-equal
        /// text. Matching entries get a length text: for example, min 8 and max 0 give the
        /// too-short text with 8, while min 8 and max 64 give the too-short-or-too-long text with 8
        /// and 64.
        /// </summary>
        public static string messageContentForInvalidPassword(string password, string password2)
        {
            int minLength = AppProperties.intValueForKey("ellebexid_password_minimum_length_chars");
            int maxLength = AppProperties.intValueForKey("ellebexid_password_maximum_length_chars");

            if (!password.Equals(password2))
            {
                return SecLocString.getString("create_wizard_not_equal");
            }
            else
            {
                if (maxLength == 0)
                {
                    return string.Format(SecLocString.getString("create_wizard_too_short"), minLength);
                }
                else
                {
                    return string.Format(SecLocString.getString("create_wizard_too_short_or_too_long"), minLength, maxLength);
                }
            }
        }

        /// <summary>
        /// Also stores the password as a side effect. A minLength of 0 turns off the minimum check,
        /// so an empty password then passes, and a maxLength of 0 the maximum check, as in
        /// messageContentForInvalidPassword. Only characters 32 to 126 (space to tilde) are
        /// allowed, so "pässwort" is rejected because "ä" is 228.
        /// </summary>
        public bool isPasswordValid(string passw)
        {
            this.password = passw;

            int minLength = AppProperties.intValueForKey("ellebexid_password_minimum_length_chars");
            //if minLength is 0, no check of the minimum length has to be done
            if (minLength > 0 && passw.Length < minLength)
            {
                return false;
            }
            // Example with a maximum of 64: a 65-character password fails here, before any of its
            // characters is inspected.
            int maxLength = AppProperties.intValueForKey("ellebexid_password_maximum_length_chars");
            if (maxLength > 0 && passw.Length > maxLength)
            {
                return false;
            }

            //check for printable ASCII characters only
            char[] pwchars = passw.ToCharArray();
            foreach (char passwchar in pwchars)
            {
                if (passwchar < 32 || passwchar > 126)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Uses an API built for the server alone, because no identity exists yet. The answer comes
        /// back as a result code plus a flag saying whether the ID exists.
        /// </summary>
        public void testUserID(string userID)
        {
            newServerAPIForIdentityServer(server).testUserID(userID);
        }

        /// <summary>
        /// Shared by both flows. In create mode an unused ID moves on to the password view; in
        /// restore mode an existing ID moves on to the backup code view. Each branch stops the
        /// progress of the user ID view that matches the mode.
        /// </summary>
        public override void testUserIDResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode, bool userIDExists, ServerInfoData serverInfo)
        {
            Log.write("RestoreAssistant : Result code testUserIDResult." + resultCode.ToString());

            if (resultCode == ResultCodeMsg.ResultCode.kResultOK)
            {
                if (!restore)
                {
                    // Inverted meaning: creation needs an ID that does not exist yet.
                    usernameVerified = !userIDExists;

                    container.Dispatcher.Invoke(() =>
                            {
                                //stop progress
                                RegIDUserID v = (RegIDUserID)container.Content;
                                v.stopProgress();
                            });


                    if (!usernameVerified)
                    {
						UIHelper.showStandardAlertWithTitle(ElleBexIDMessages.messagesTitleForResultCode(ResultCodeMsg.ResultCode.kResultDuplicateUserID), ElleBexIDMessages.messageContentForResultCode(ResultCodeMsg.ResultCode.kResultDuplicateUserID));
                        
                        container.Dispatcher.Invoke(() =>
                            {
                                RegIDUserID v = (RegIDUserID)container.Content;
                                v.userIDField.Foreground = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                            });
                    }
                    else
                    {
                        goToView(VIEW.PASSWORD_VIEW);
                    }

                }
                else
                {
                    // Restoration needs the ID to exist already.
                    usernameVerified = userIDExists;
                    container.Dispatcher.Invoke(() =>
                            {
                                //stop progress
                                ResIDUserID v = (ResIDUserID)container.Content;
                                v.stopProgress();
                            });

                    if (!usernameVerified)
                    {
                        UIHelper.showStandardAlertWithTitle(ElleBexIDMessages.messagesTitleForResultCode(ResultCodeMsg.ResultCode.kResultUserIDNotFound), ElleBexIDMessages.messageContentForResultCode(ResultCodeMsg.ResultCode.kResultUserIDNotFound));

                        container.Dispatcher.Invoke(() =>
                            {
                                ResIDUserID v = (ResIDUserID)container.Content;
                                v.userIDField.Foreground = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                            });
                    }
                    else
                    {
                        goToView(VIEW.RES_CODE);
                    }
                }
            }
            else
            {
                // A non-OK code only stops progress and marks the field; no alert is raised in
                // these branches.
                if (!restore)
                {
                    Log.write("RegisterNewIdentityAssitent : Result code received when testing user ID." + resultCode);
                    usernameVerified = false;

                    container.Dispatcher.Invoke(() =>
                            {
                                RegIDUserID v = (RegIDUserID)container.Content;
                                v.stopProgress();
                                v.userIDField.Foreground = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                            });
                }
                else
                {
                    Log.write("RegisterNewIdentityAssitent : Result code received when testing user ID." + resultCode);
                    usernameVerified = false;

                    container.Dispatcher.Invoke(() =>
                            {
                                ResIDUserID v = (ResIDUserID)container.Content;
                                v.stopProgress();
                                v.userIDField.Foreground = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                            });
                }
            }

            // Runs after every branch, successful or not, and passes on the server info delivered
            // with the check.
            serverInfoResult(elleBexIDApi, resultCode, serverInfo);
        }

        public static RegisterNewIdentityAssistant getInstance()
        {
            return instance;
        }

        /// <summary>
        /// Each call creates a new control for the target view, so earlier input is not restored by
        /// this method. VIEW_BEFORE returns to the content saved when the wizard opened.
        /// </summary>
        private void goToView(VIEW view)
        {
            Log.write("Go to view " + view + " in RegisterNewIdentityAssistant");

            container.Dispatcher.Invoke(() =>
                    {
                        switch (view)
                        {
                            case VIEW.PASSWORD_VIEW:
                                RegIDPassword vp = new RegIDPassword();
                                container.Content = vp;
                                break;
                            case VIEW.USER_VIEW:
                                RegIDUserID vu = new RegIDUserID();
                                container.Content = vu;
                                break;
                            case VIEW.SERVER_VIEW:
                                RegIDServer vs = new RegIDServer();
                                container.Content = vs;
                                break;
                            case VIEW.REGISTER_VIEW:
                                RegIDRegister sr = new RegIDRegister();
                                container.Content = sr;
                                break;
                            case VIEW.RES_USER:
                                ResIDUserID ruid = new ResIDUserID();
                                container.Content = ruid;
                                break;
                            case VIEW.RES_CODE:
                                ResIDRestorationCode crc = new ResIDRestorationCode();
                                container.Content = crc;
                                
                                // A suggested code is submitted each time the code view opens
                                // while it is non-null, including when the user comes back from
                                // the mail view.
                                if(suggestedRestoreCode!=null){
                                    crc.setSuggestedRestoreCode(suggestedRestoreCode);
                                    crc.nextClicked(null, null);
                                }
                                break;
                            case VIEW.RES_MAIL:
                                ResIDMailCode rmc = new ResIDMailCode();
                                container.Content = rmc;
                                break;
                            case VIEW.RES_PASSWORD:
                                ResIDPassword rp = new ResIDPassword();
                                container.Content = rp;
                                break;
                            case VIEW.VIEW_BEFORE:
                                container.Content = viewBefore;
                                break;
                        }
                    });
        }

        //ELEMENT_REGISTER_SERVER
        public void nextClickedOnServer()
        {

            Log.write("Clicked Next on Server in RegisterNewIdentityAssistant");


            // Precondition: the server view is showing. serverAddressEntered either starts a
            // server info request or marks the field red; its return value is not used here.
            RegIDServer v = (RegIDServer)container.Content;
            var serverAddress = v.serverField.Text;
            serverAddressEntered(serverAddress);

        }

        /// <summary>
        /// Base handling runs first. An available server moves the wizard on only while the
        /// container still shows RegIDServer, opening the user ID view of the current mode and
        /// starting key generation. State updates that arrive on other views change nothing here.
        /// </summary>
        public override void didUpdateServerState()
        {
            base.didUpdateServerState();
            if (server.getState() == IdentityServer.IdentityServerState.ServerStateAvailable)
            {
                container.Dispatcher.Invoke(() =>
                        {
                            if (container.Content is RegIDServer)
                            {
                                RegIDServer v = (RegIDServer)container.Content;
                                v.stopProgress();

                                if (!restore)
                                {
                                    goToView(VIEW.USER_VIEW);
                                }
                                else
                                {
                                    goToView(VIEW.RES_USER);
                                }

                                // Called after goToView, so the container already shows a user ID
                                // view and createKeyPair skips its register-view block.
                                createKeyPair();
                            }
                        });
            }
            else
            {
                //stop registration on unreachable servers
                container.Dispatcher.Invoke(() =>
                        {
                            // Unavailable server: the address view stays open with its field red,
                            // so another address can be tried.
                            if (container.Content is RegIDServer)
                            {
                                RegIDServer v = (RegIDServer)container.Content;
                                v.stopProgress();

                                container.Dispatcher.Invoke(() =>
                                        {
                                            RegIDServer rs = (RegIDServer)container.Content;
                                            rs.serverField.Foreground = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                                        });
                            }
                        });
            }
        }

        /// <summary>
        /// Accepts "host" with the default port from the app properties, or "host:port". For
        /// example, "host:8443" gives port 8443. "a:b:c" splits into three parts and is rejected,
        /// and "host:abc", or a port too big for an int, fails the parse and is rejected. Returns
        /// true when the address was rejected.
        /// </summary>
        public bool serverAddressEntered(string serverAddress)
        {
            bool invalidServer = false;
            string host = null;
            // Every path that leaves invalidServer false assigns port before the server is built.
            int port = keyID - 1; //does not matter which port 

            if (serverAddress != null && serverAddress.Length > 0)
            {
                // Example: "host:" splits into two parts, but parsing the empty port throws
                // FormatException, so the address is rejected.
                if (serverAddress.IndexOf(':') != -1)
                {
                    string[] tmpAddr = serverAddress.Split(':');

                    if (tmpAddr.Length == 2)
                    {
                        host = tmpAddr[0];

                        try
                        {
                            port = Int32.Parse(tmpAddr[1]);
                        }
                        catch (FormatException)
                        {
                            invalidServer = true;
                        }
                        catch (OverflowException)
                        {
                            invalidServer = true;
                        }
                    }
                    else
                    {
                        invalidServer = true;
                    }
                }
                else
                {
                    // Without a colon, the whole text is the host.
                    host = serverAddress;
                    port = AppProperties.intValueForKey("ellebexid_default_server_port");
                }
            }
            else
            {
                invalidServer = true;
            }

            // The server field is replaced before updateInfoOfServer, and didUpdateServerState
            // reads that same field when it checks the state.
            if (!invalidServer)
            {
                //If valid, firstly try to get the serverInfo
                IdentityServer serverFromEntry = new IdentityServer(host, port);
                server = serverFromEntry;
                updateInfoOfServer();
            }
            else
            {
                string title = SecLocString.getString("create_wizard_invalid_server_address");
                string info = string.Format(SecLocString.getString("create_wizard_invalid_server_msg"), serverAddress);

                UIHelper.showStandardAlertWithTitle(title, info);

                // Invalid input keeps the user on the server view with the field red.
                container.Dispatcher.Invoke(() =>
                        {
                            RegIDServer v = (RegIDServer)container.Content;
                            v.serverField.Foreground = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                        });
            }

            return invalidServer;
        }


        /// <summary>
        /// Maps each wizard view to the step before it. The user ID views lead back to address
        /// entry only when the wizard began there. Views without a branch here, such as
        /// RegIDRegister, leave the screen as it is.
        /// </summary>
        public void backClicked(UIElement view)
        {
            if (view is RegIDUserID){
                if(onOtherServer)
                    goToView(VIEW.SERVER_VIEW);
                else
                    goToView(VIEW.VIEW_BEFORE);

            }
            else if(view is RegIDPassword){
                goToView(VIEW.USER_VIEW);
            }
            else if (view is RegIDServer)
            {
                goToView(VIEW.VIEW_BEFORE);
            }

            else if (view is ResIDUserID){
                if(onOtherServer)
                    goToView(VIEW.SERVER_VIEW);
                else
                    goToView(VIEW.VIEW_BEFORE);

            }
            else if(view is ResIDRestorationCode){
                goToView(VIEW.RES_USER);
            }

            else if (view is ResIDMailCode){
                goToView(VIEW.RES_CODE);
            }
            else if (view is ResIDPassword){
                goToView(VIEW.RES_MAIL);
            }

        }
        /// <summary>
        /// Parameterless override used after errors: it leaves the wizard for the content saved
        /// when it opened.
        /// </summary>
        public override void backClicked(){
            Log.write("backClicked Clicked because of error in RegisterNewIdentityAssistant");
            goToView(VIEW.VIEW_BEFORE);
        }

        /// <summary>
        /// Restore counterpart of clickedNextOnPassword, with the same checks and the same key
        /// readiness decision. It switches to the RegIDRegister progress view, so registration and
        /// saving follow the create path.
        /// </summary>
        public void nextClickedOnResPassword()
        {
            Log.write("Clicked Next on ResPassword in RegisterNewIdentityAssistant");

            ResIDPassword v = (ResIDPassword)container.Content;

            string password1 = v.passwordBox.Password;
            string password2 = v.rePasswordBox.Password;
            if (password1.Equals(password2) && isPasswordValid(password1))
            {
                this.password = password1;
                goToView(VIEW.REGISTER_VIEW);
                if (keyCreated)
                {

                    //show tick on createKey only
                    container.Dispatcher.Invoke(() =>
                            {
                                RegIDRegister vr = (RegIDRegister)container.Content;
                                vr.createImage.Source = new BitmapImage(new Uri("/Resources/Images/Icons/checkmark_small.png", UriKind.Relative));
                                vr.createImage.Visibility = Visibility.Visible;
                                vr.registerImage.Visibility = Visibility.Hidden;
                                vr.saveImage.Visibility = Visibility.Visible;

                                vr.createProgress.Visibility = Visibility.Hidden;
                                vr.registerProgress.Visibility = Visibility.Visible;
                                vr.saveProgress.Visibility = Visibility.Hidden;
                            });
                    registerNewIdentityOnServer();
                }
                else
                {
                    container.Dispatcher.Invoke(() =>
                            {
                                RegIDRegister vr = (RegIDRegister)container.Content;
                                vr.createImage.Visibility = Visibility.Hidden;
                                vr.registerImage.Visibility = Visibility.Visible;
                                vr.saveImage.Visibility = Visibility.Visible;

                                vr.createProgress.Visibility = Visibility.Visible;
                                vr.registerProgress.Visibility = Visibility.Hidden;
                                vr.saveProgress.Visibility = Visibility.Hidden;
                            });
                }
            }
            else
            {
                UIHelper.showStandardAlertWithTitle(messageTitleForInvalidPassword(), messageContentForInvalidPassword(password1, password2));

                container.Dispatcher.Invoke(() =>
                            {
                                v.passwordBox.Foreground = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                                v.rePasswordBox.Foreground = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                            });
            }
        }

        /// <summary>
        /// The mail code is only stored here. It reaches the server when
        /// registerNewIdentityOnServer sends the restore request.
        /// </summary>
        public void nextClickedOnResMail()
        {
            Log.write("Clicked Next on ResMail in RegisterNewIdentityAssistant");

            ResIDMailCode v = (ResIDMailCode)container.Content;
            mailRestorationCode = v.restorationField.Text;

            goToView(VIEW.RES_PASSWORD);
        }

        /// <summary>
        /// Sends the backup code together with the username taken in the user ID step, so that step
        /// must have run first.
        /// </summary>
        public void nextClickedOnResCode()
        {
            Log.write("Clicked Next on ResCode in RegisterNewIdentityAssistant");

            ResIDRestorationCode v = (ResIDRestorationCode)container.Content;
            restorationCode = v.restorationField.Text;

            newServerAPIForIdentityServer(server).validateRestorationCode(this.restorationCode, this.username);
        }

        /// <summary>
        /// Null until a backup code check succeeds; after that, the address the server gave for the
        /// one-time code.
        /// </summary>
        public string getMailAddress()
        {
            return mailAddress;
        }

        /// <summary>
        /// The skipEmailOTP parameter hides the field of the same name; the field is set from it
        /// only after the code has been confirmed correct.
        /// </summary>
        public override void testRestorationCodeResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode, bool codeCorrect, string pRestorationTransactionID, string ephRestoreCodeSentToEMailAddr, bool skipEmailOTP)
        {
            Log.write("RestoreAssitant : Result code receivedtestRestorationCodeResult." + resultCode.ToString());
            if (resultCode == ResultCodeMsg.ResultCode.kResultOK)
            {
                this.restorationCodeVerified = codeCorrect;

                // A wrong code inside an OK reply keeps the user on the code view and stores none
                // of the transaction data.
                if (!restorationCodeVerified)
                {
                    UIHelper.showStandardAlertWithTitle(ElleBexIDMessages.messagesTitleForResultCode(ResultCodeMsg.ResultCode.kResultRestorationValidation), ElleBexIDMessages.messageContentForResultCode(ResultCodeMsg.ResultCode.kResultRestorationValidation));

                    container.Dispatcher.Invoke(() =>
                            {
                                ResIDRestorationCode v = (ResIDRestorationCode)container.Content;
                                v.stopProgress();
                                v.restorationField.Foreground = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                            });
                    return;
                }

                this.mailAddress = ephRestoreCodeSentToEMailAddr;
                this.restorationTransactionID = pRestorationTransactionID;
                this.skipEmailOTP = skipEmailOTP;
                // When the server skips the mail step, the password view comes next, and
                // registerNewIdentityOnServer fills in the mail code.
                if (skipEmailOTP)
                {
                    Log.write("RestoreAssistant: Skipping Email OTP");
                    goToView(VIEW.RES_PASSWORD);
                }
                else
                {
                    goToView(VIEW.RES_MAIL);
                }
            }
            else
            {
                // Wrong codes and unlisted errors keep the code view open with a red field. An
                // expired code, no code set, a missing email address or a failed mail send all
                // close the wizard.
                switch (resultCode)
                {
                    case ResultCodeMsg.ResultCode.kResultRestorationCodeWrong:
                        UIHelper.showStandardAlertWithTitle(ElleBexIDMessages.messagesTitleForResultCode(resultCode), ElleBexIDMessages.messageContentForResultCode(resultCode));

                        container.Dispatcher.Invoke(() =>
                                {
                                    ResIDRestorationCode v = (ResIDRestorationCode)container.Content;
                                    v.stopProgress();
                                    v.restorationField.Foreground = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                                });
                        break;
                    case ResultCodeMsg.ResultCode.kResultRestorationCodeTooOld:
                        UIHelper.showStandardAlertWithTitle(ElleBexIDMessages.messagesTitleForResultCode(resultCode), ElleBexIDMessages.messageContentForResultCode(resultCode));

                        container.Dispatcher.Invoke(() =>
                                {
                                    ResIDRestorationCode v = (ResIDRestorationCode)container.Content;
                                    v.stopProgress();

                                });
                        goToView(VIEW.VIEW_BEFORE);
                        break;
                    case ResultCodeMsg.ResultCode.kResultNoRestorationCodeSet:
                        UIHelper.showStandardAlertWithTitle(ElleBexIDMessages.messagesTitleForResultCode(resultCode), ElleBexIDMessages.messageContentForResultCode(resultCode));

                        container.Dispatcher.Invoke(() =>
                                {
                                    ResIDRestorationCode v = (ResIDRestorationCode)container.Content;
                                    v.stopProgress();

                                });
                        goToView(VIEW.VIEW_BEFORE);
                        break;
                    case ResultCodeMsg.ResultCode.kResultEMailAddressMissing:
                        UIHelper.showStandardAlertWithTitle(ElleBexIDMessages.messagesTitleForResultCode(resultCode), ElleBexIDMessages.messageContentForResultCode(resultCode));

                        container.Dispatcher.Invoke(() =>
                                {
                                    ResIDRestorationCode v = (ResIDRestorationCode)container.Content;
                                    v.stopProgress();

                                });
                        goToView(VIEW.VIEW_BEFORE);
                        break;
                    case ResultCodeMsg.ResultCode.kResultCannotSendEmail:
                        // When the server sent an address, it is named in the message so the user
                        // can check it.
                        string info = "The server can't send the one time code to your email.\n\nPlease contact the support.";
                        if (ephRestoreCodeSentToEMailAddr != null)
                        {
                            info = "The server can't send the one time code to your email at '" + ephRestoreCodeSentToEMailAddr + "'.\nPlease check if your email address is correct and fix it on the other device or by going to the dashboard/portal. Otherwise contact the support.";
                        }
                        UIHelper.showStandardAlertWithTitle("Error", info);

                        container.Dispatcher.Invoke(() =>
                                {
                                    ResIDRestorationCode v = (ResIDRestorationCode)container.Content;
                                    v.stopProgress();

                                });
                        goToView(VIEW.VIEW_BEFORE);
                        break;
                    default:
                        UIHelper.showStandardAlertWithTitle(ElleBexIDMessages.messagesTitleForResultCode(resultCode), ElleBexIDMessages.messageContentForResultCode(resultCode));

                        container.Dispatcher.Invoke(() =>
                                {
                                    ResIDRestorationCode v = (ResIDRestorationCode)container.Content;
                                    v.stopProgress();
                                    v.restorationField.Foreground = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                                });
                        break;
                }

                // Applies after every error branch above, whichever view was left showing.
                this.restorationCodeVerified = false;
            }
        }


        /// <summary>
        /// Restore counterpart of clickedNextOnUser. The shared testUserID request is then judged
        /// in restore mode by testUserIDResult.
        /// </summary>
        public void nextClickedOnResUser()
        {

            Log.write("Clicked Next on ResUser in RegisterNewIdentityAssistant");

            ResIDUserID v = (ResIDUserID)container.Content;
            username = v.userIDField.Text;
            if (checkUserName(username))
            {
                testUserID(username);
            }
            else //reenable button test ID and everything
            {
                container.Dispatcher.Invoke(() =>
                        {
                            //stop progress
                            v.stopProgress();
                            v.userIDField.Foreground = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                        });
            }
        }

        /// <summary>
        /// Routes errors by the task the API was running when the error occurred; the cast assumes
        /// pkiServerAPI is the API type used throughout this class.
        /// </summary>
        public override void handleError(SecPKIServerAPI pkiServerAPI, string errorTitle, string message)
        {
            Log.write("HandleError in RegisterNewIdentityAssistant for currenttask=" + ((ElleBexIDApi)pkiServerAPI).getCurrentTask() + ": " + errorTitle + " - " + message);

            ElleBexIDApi.ElleBexIDTask task = ((ElleBexIDApi)pkiServerAPI).getCurrentTask();

            switch (task)
            {
                case ElleBexIDApi.ElleBexIDTask.kElleBexIDTaskTestUserID:
                    usernameVerified = false;

                    container.Dispatcher.Invoke(() =>
                            {
                                // The user ID test is shared by both flows, so the type of the
                                // showing view decides which control to reset.
                                if (container.Content is ResIDUserID)
                                {
                                    ResIDUserID v = (ResIDUserID)container.Content;
                                    v.stopProgress();
                                    v.userIDField.Foreground = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                                }
                                else
                                {
                                    RegIDUserID v = (RegIDUserID)container.Content;
                                    v.stopProgress();
                                    v.userIDField.Foreground = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                                }
                            });
                    base.handleError(pkiServerAPI, errorTitle, message);
                    break;
                case ElleBexIDApi.ElleBexIDTask.kElleBexIDTaskRestorationValidation:
                    usernameVerified = false;
                    container.Dispatcher.Invoke(() =>
                            {
                                ResIDRestorationCode v = (ResIDRestorationCode)container.Content;
                                v.stopProgress();
                                v.restorationField.Foreground = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                            });

                    base.handleError(pkiServerAPI, errorTitle, message);
                    break;
                // Register errors are handled here without the base handler. The alert uses the
                // server-state title, and the message when it is non-empty or else the
                // server-state text; then the wizard returns to the previous view.
                case ElleBexIDApi.ElleBexIDTask.kElleBexIDTaskRegisterIdentity:
                   
                    //Error titel now is the error message defined for states of server
                    string resultContentTitle = ElleBexIDMessages.messagesTitleForStateOfServer(server);
                    string resultContent;
                    if (message != null && !message.Equals(""))
                    {
                        resultContent = message;
                    }
                    else
                    {
                        resultContent = ElleBexIDMessages.messagesContentForStateOfServer(server);
                    }

                    UIHelper.showStandardAlertWithTitle(resultContentTitle, "Creating account failed: " +  resultContent);

                
                    //If registration fails, switch back to view before and discard our identity
                    goToView(VIEW.VIEW_BEFORE);

                    Log.write("RegisterNewIdentityAssistent : Creating account failed: " + message);
                    break;
                // Server info errors keep the address view open with a red field, and the base
                // handler is not called.
                case ElleBexIDApi.ElleBexIDTask.kElleBexIDTaskGetServerInfo:
                    UIHelper.showStandardAlertWithTitle(errorTitle,message);

                    container.Dispatcher.Invoke(() =>
                            {
                                RegIDServer v = (RegIDServer)container.Content;
                                v.stopProgress();

                                v.serverField.Foreground = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                            });
                    break;
                // Errors from any other task go to the base handler unchanged.
                default:
                    base.handleError(pkiServerAPI, errorTitle, message);
                    break;
            }
        }
    }
}

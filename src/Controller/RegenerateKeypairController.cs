/*
 * Replaces an account's RSA key pair in three steps shown in a RegenerateKeypair view: generate a
 * 2048-bit pair, send its public key to the server, then store the new private key.
 * showRegenerateKeyPair places the view in a container. createKeyPair generates the pair on a
 * background task, and postGenerateKeyPairTask stores it with a random key ID and starts password
 * input. verifyPassword checks the current password by decrypting the existing private key, then
 * sends the new public key. exchangePublicKeyResult calls saveKey on success. Every view change
 * goes through the container's dispatcher, and the last controller constructed is kept in a static
 * field.
 */
using BrariTro.CoreClasses.ASN._1;
using BrariTro.CoreClasses.Cryptography.CryptoLib;
using BrariTro.Messages;
using BrariTro.Model;
using BrariTro.Network;
using BrariTro.Tabs.EditAccountTab;
using BrariTro.Tabs.ElleBexIDTab;
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace BrariTro.Controller
{
    class RegenerateKeypairController : IdentityAccessController
    {
        /// <summary>
        /// Set by each constructor call and returned by getInstance. It is null before any
        /// controller is created.
        /// </summary>
        private static RegenerateKeypairController instance;
        /// <summary>
        /// Random non-negative key ID chosen once a pair exists. It is sent with the public key and
        /// saved on the account by saveKey.
        /// </summary>
        private int newKeyID;
        /// <summary>
        /// Null until postGenerateKeyPairTask receives a pair. sendPublicKeyToServer and saveKey
        /// dereference it, so generation must finish before verifyPassword.
        /// </summary>
        private KeyPair generatedRSAKeyPair;
        /// <summary>
        /// The password entered in verifyPassword. saveKey uses it again to store the new private
        /// key.
        /// </summary>
        private string password;
        private RegenerateKeypair keypairView;

        public static RegenerateKeypairController getInstance()
        {
            return instance;
        }

        public RegenerateKeypairController(MobileAuthAccount account)
        {
            Log.write("Creating RegenerateKeypairController for " + account.getUserID() + " on " + account.getHostAddress() + ":" + account.getPortNumber());
            this.identity = account;
            instance = this;
        }

        /// <summary>
        /// Saves the current content as viewBefore, which later decides whether backClicked and
        /// saveKey return to the account overview or the account list. Throws if container1 is not
        /// a ContentControl.
        /// </summary>
        public void showRegenerateKeyPair(Object container1)
        {
            Log.write("Showing Regenerate KeyPair View");
            this.keypairView = new RegenerateKeypair();
            this.container = (ContentControl)container1;
            this.viewBefore = this.container.Content;
            this.container.Dispatcher.Invoke(() =>
            {
                this.container.Content = this.keypairView;
            });
        }

        /// <summary>
        /// A null result from decrypting the stored private key counts as a wrong password. The
        /// password and key are stored before the check, including when the password is wrong.
        /// </summary>
        public void verifyPassword(String pass)
        {
            SecPrivateKeyRSA privateKey = this.identity.decryptPrivateKey(pass);
            this.password = pass;
            this.privateKey = privateKey;

            if (privateKey != null)
            {
                this.sendPublicKeyToServer();
            }
            else
            {
                // No exchange is started, so the API reference is dropped before the
                // wrong-password feedback is shown.
                this.serverAPI = null;
                showWrongPassword();
            }
        }

        /// <summary>
        /// Encodes the new public key from its modulus and exponent and passes it with the new
        /// private key, key ID and account to exchangePublicKey. The protected public key argument
        /// stays null.
        /// </summary>
        public void sendPublicKeyToServer()
        {
            SecPrivateKeyRSA privK = this.generatedRSAKeyPair.getPrivate();
            byte[] pubKey = new RSAPublicKey(this.generatedRSAKeyPair.getPublic().getModulus(), this.generatedRSAKeyPair.getPublic().getExponent()).getEncoded();
            byte[] protPubKey = null;

            this.serverAPI = this.newServerAPI();
            this.serverAPI.exchangePublicKey(pubKey, privK, this.newKeyID, this.identity, protPubKey);
        }

        /// <summary>
        /// Marks step two done and shows step three in progress. It then saves the key, the key ID,
        /// the length of 2048, a new device ID and all data, marks step three done, and returns to
        /// the previous screen. All of this runs inside one dispatcher call.
        /// </summary>
        public void saveKey()
        {
            Log.write("RegnerateKeypairController saveKey");
            this.container.Dispatcher.Invoke(() =>
            {
                this.keypairView.numberone.Visibility = System.Windows.Visibility.Visible;
                this.keypairView.progress1.Visibility = System.Windows.Visibility.Hidden;
                this.keypairView.numbertwo.Visibility = System.Windows.Visibility.Visible;
                this.keypairView.numbertwo.Source = new BitmapImage(new Uri("/Resources/Images/Icons/checkmark_small.png", UriKind.Relative));
                this.keypairView.progress2.Visibility = System.Windows.Visibility.Hidden;
                this.keypairView.numberthree.Visibility = System.Windows.Visibility.Hidden;
                this.keypairView.progress3.Visibility = System.Windows.Visibility.Visible;
                // The new private key is stored under the same password that decrypted the old
                // one.
                this.identity.savePrivateKey(this.generatedRSAKeyPair.getPrivate(), this.password);
                this.identity.setKeyID(this.newKeyID);
                this.identity.setKeyLength(2048);
                this.identity.setDeviceID(MobileAuthData.getInstance().generateDeviceID());
                MobileAuthData.getInstance().writeData();

                this.keypairView.numberone.Visibility = System.Windows.Visibility.Visible;
                this.keypairView.progress1.Visibility = System.Windows.Visibility.Hidden;
                this.keypairView.numbertwo.Visibility = System.Windows.Visibility.Visible;
                this.keypairView.progress2.Visibility = System.Windows.Visibility.Hidden;
                this.keypairView.numberthree.Source = new BitmapImage(new Uri("/Resources/Images/Icons/checkmark_small.png", UriKind.Relative));
                this.keypairView.numberthree.Visibility = System.Windows.Visibility.Visible;
                this.keypairView.progress3.Visibility = System.Windows.Visibility.Hidden;
                this.keypairView.readyImage.Visibility = System.Windows.Visibility.Visible;

                // Returns to the account overview if the view started from there, and to the
                // account list otherwise. Both paths show the same success message.
                if ((this.viewBefore as EditAccountOverview) != null)
                {
                    EditAccountOverview.getInstance().backFromRegenerate(true);
                    MainView.getInstance().showSuccess(SecLocString.getString("new_keypair_generated"));
                }
                else
                {
                    AccountList.getInstance().backFromRegenerate(true);
                    MainView.getInstance().showSuccess(SecLocString.getString("new_keypair_generated"));
                }
            });
        }

        /// <summary>
        /// Does not call the base version, so the server state is not changed here. The identity
        /// state is updated from the code only when an alert is shown. The inoperative check
        /// afterwards runs in both cases and disables the identity if it is inoperative.
        /// </summary>
        public override void handleResultCode(ResultCodeMsg.ResultCode resultCode, bool showAlert)
        {
            Log.write("RegenerateKeyPairController handleResultCode: " + resultCode);

            if (resultCode != ResultCodeMsg.ResultCode.kResultOK)
            {
                if (showAlert)
                {
                    String title = ElleBexIDMessages.messagesTitleForResultCode(resultCode);
                    String message = ElleBexIDMessages.messageContentForResultCode(resultCode);

                    this.identity.setState(ResultCodeMsg.identityStateForResultCode(resultCode));

                    if (this.identity.isInoperative())
                    {
                        message += SecLocString.getString("regenerate_kp_id_no_longer_available");
                    }

                    UIHelper.showStandardAlertWithTitle(title, message);
                }

                if (this.identity.isInoperative())
                {
                    MobileAuthData.getInstance().disableIdentity(this.identity);
                }
            }
        }

        /// <summary>
        /// Failures during the key exchange go to privateKeyVerifiedWithResult with the remaining
        /// attempts. Failures of any other task go to the base handling.
        /// </summary>
        public override void authenticationFailedWithResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode, int remainingAttempts)
        {
            Log.write("RegenerateKeyPairController authenticationFailedWithResult: " + resultCode + " remainingAttempts: " + remainingAttempts);
            if (elleBexIDApi.getCurrentTask() == ElleBexIDApi.ElleBexIDTask.kElleBexIDTaskExchangePublicKey)
            {
                this.privateKeyVerifiedWithResult(resultCode, remainingAttempts);
            }
            else
            {
                base.authenticationFailedWithResult(elleBexIDApi, resultCode, remainingAttempts);
            }
        }

        /// <summary>
        /// On success, puts the regenerate view back in the container, reports verification with
        /// zero remaining attempts, then saves. Any other code goes through handleResultCode with
        /// an alert.
        /// </summary>
        public override void exchangePublicKeyResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode)
        {
            Log.write("RegenerateKeyPairController exchangePublicKeyResult: " + resultCode);

            if (resultCode == ResultCodeMsg.ResultCode.kResultOK)
            {
                this.container.Dispatcher.Invoke(() =>
                {
                    this.container.Content = this.keypairView;
                });
                this.privateKeyVerifiedWithResult(resultCode, 0);
                this.saveKey();
            }
            else
            {
                handleResultCode(resultCode, true);
            }
        }

        /// <summary>
        /// Shows step one in progress, then generates the key on a thread-pool task so the
        /// dispatcher thread is not held during generation.
        /// </summary>
        public void createKeyPair()
        {
            Log.write("RegenerateKeyPairController createKeyPair");
            this.container.Dispatcher.Invoke(() =>
            {
                this.keypairView.numberone.Visibility = System.Windows.Visibility.Hidden;
                this.keypairView.progress1.Visibility = System.Windows.Visibility.Visible;
                this.keypairView.numbertwo.Visibility = System.Windows.Visibility.Visible;
                this.keypairView.progress2.Visibility = System.Windows.Visibility.Hidden;
                this.keypairView.numberthree.Visibility = System.Windows.Visibility.Visible;
                this.keypairView.progress3.Visibility = System.Windows.Visibility.Hidden;

                int bitLength = 2048;

                var task =
                    Task<KeyPair>.Factory.StartNew(() =>
                    { return this.generateKeyPairTask(bitLength); });

                // Runs after generation finishes, so task.Result does not block. Because
                // generateKeyPairTask catches its own exceptions, a failure arrives here as null.
                task.ContinueWith((t) =>
                {
                    this.postGenerateKeyPairTask(task.Result);
                });
            });
        }

        /// <summary>
        /// Returns null instead of throwing if generation fails.
        /// </summary>
        public KeyPair generateKeyPairTask(int bitLength)
        {
            try
            {
                RSAKeyGenerator rsaKeyGen = new RSAKeyGenerator(bitLength);
                KeyPair keyp = rsaKeyGen.generateKeyPair();
                return keyp;
            }
            catch (Exception e)
            {
                Log.write("RegenerateKeyPairController : generateKeyPairTask: " + e);
                return null;
            }
        }

        /// <summary>
        /// Runs on the continuation thread, so view changes go through the dispatcher. A null pair
        /// is only logged, which leaves the view showing step one in progress.
        /// </summary>
        public void postGenerateKeyPairTask(KeyPair keyp)
        {
            Log.write("RegenerateKeyPairController postGenerateKeyPairTask");
            if (keyp != null)
            {
                // Next() returns a value from 0 up to int.MaxValue minus 1.
                this.newKeyID = new Random().Next();
                this.generatedRSAKeyPair = keyp;

                this.container.Dispatcher.Invoke(() =>
                {
                    this.keypairView.numberone.Source = new BitmapImage(new Uri("/Resources/Images/Icons/checkmark_small.png", UriKind.Relative));
                    this.keypairView.numberone.Visibility = System.Windows.Visibility.Visible;
                    this.keypairView.progress1.Visibility = System.Windows.Visibility.Hidden;
                    this.keypairView.numbertwo.Visibility = System.Windows.Visibility.Hidden;
                    this.keypairView.progress2.Visibility = System.Windows.Visibility.Visible;
                    this.keypairView.numberthree.Visibility = System.Windows.Visibility.Visible;
                    this.keypairView.progress3.Visibility = System.Windows.Visibility.Hidden;

                    // Marks step one done and step two in progress, then starts password input
                    // with the identity's passcode type, user ID and numeric length.
                    this.startPasswordInput(6, this.identity.isPasscodeNumeric(), this.identity.getUserID(), this.identity.getNumericPasscodeLength(), false, null);
                });
            }
            else
            {
                Log.write("RegenerateKeyPairController : Key generation failed");
            }
        }

        /// <summary>
        /// Restores the numbered icons for all three steps and hides every progress indicator.
        /// </summary>
        private void resetUI()
        {
            this.container.Dispatcher.Invoke(() =>
            {
                this.keypairView.numberone.Source = new BitmapImage(new Uri("/Resources/Images/Icons/1-b.png", UriKind.Relative));
                this.keypairView.numberone.Visibility = System.Windows.Visibility.Visible;
                this.keypairView.progress1.Visibility = System.Windows.Visibility.Hidden;
                this.keypairView.numbertwo.Source = new BitmapImage(new Uri("/Resources/Images/Icons/2-b.png", UriKind.Relative));
                this.keypairView.numbertwo.Visibility = System.Windows.Visibility.Visible;
                this.keypairView.progress2.Visibility = System.Windows.Visibility.Hidden;
                this.keypairView.numberthree.Source = new BitmapImage(new Uri("/Resources/Images/Icons/3-b.png", UriKind.Relative));
                this.keypairView.numberthree.Visibility = System.Windows.Visibility.Visible;
                this.keypairView.progress3.Visibility = System.Windows.Visibility.Hidden;
            });
        }

        /// <summary>
        /// Returns to the previous screen with false, the same target that saveKey chooses. The
        /// base handleError also calls this before its error alert.
        /// </summary>
        public override void backClicked()
        {
            Log.write("RegenerateKeyPairController backClicked");
            if ((this.viewBefore as EditAccountOverview) != null)
            {
                EditAccountOverview.getInstance().backFromRegenerate(false);
            }
            else
            {
                AccountList.getInstance().backFromRegenerate(false);
            }
        }
    }
}

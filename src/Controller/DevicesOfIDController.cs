/*
 * Shows the devices registered to an account and lets the user delete any of them except the one
 * this app runs on. Opening the list first asks for the passcode, and the server checks the
 * decrypted key; after that succeeds, the device list is requested with the same key. Results
 * arrive through overridden callbacks, which rebuild the list on the container's dispatcher and
 * wrap the entry for the current device in ThisMobileDevice. Delete requests reuse the key, and
 * the server's answer carries the updated device list, which replaces the one shown.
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
    class DevicesOfIDController : IdentityAccessController
    {
        private static DevicesOfIDController instance;

        /// <summary>
        /// Sorted copy bound to the list view. The entry whose device index matches this account's
        /// is a ThisMobileDevice; the rest are the objects the server returned.
        /// </summary>
        private MobileDevice[] elleBexIdDevices;
        /// <summary>
        /// Null until the first successful device-list result creates it; deleteClicked and
        /// deleteMobileDeviceResult rely on it afterwards.
        /// </summary>
        private DevicesOfIDList view;

        public DevicesOfIDController(MobileAuthAccount account)
        {

            Log.write("Creating DevicesOfIDController for " + account.getUserID() + " on " + account.getHostAddress() + ":" +
                      account.getPortNumber());
            
            identity = account;
            instance = this;
            view = null;

        }
        public static DevicesOfIDController getInstance()
        {
            return instance;
        }
        public void showDevices(Object container1)
        {
            Log.write("Showing Devices View");
            container = (ContentControl)container1;
            viewBefore = container.Content;
            // Passcode screen in the show-mobile-device mode; the list is fetched only after this
            // passcode is verified.
            startPasswordInput(PasswordInput.ASK_FOR_SHOW_MOBILEDEVICE, identity.isPasscodeNumeric(), identity.userID,
                              identity.getNumericPasscodeLength(), false, null);
        }
        public void verifyPassword(string pass)
        {
            // Stored in the inherited field because the later list and delete requests are sent
            // with the same key.
            privateKey = identity.decryptPrivateKey(pass);

            if (privateKey != null)
            {

                serverAPI = newServerAPIForIdentity(identity);
                serverAPI.setPrivateKey(privateKey);
                serverAPI.verifyPrivateKeyOfIdentity(identity);
            }
            else
            {
                Log.write("DevicesOfIDController : verifyPassword assumedPrivateKey == null");
                showWrongPassword();
            }
        }
        /// <summary>
        /// Runs once the server has accepted the key: builds a fresh API object with the key and
        /// requests the device list.
        /// </summary>
        public void passwordVerified()
        {
            serverAPI = newServerAPIForIdentity(identity);
            serverAPI.setPrivateKey(privateKey);
            serverAPI.getDevicesOfIdentity(identity);

        }
        public override void getDevicesOfIdResult(ElleBexIDApi api, ResultCodeMsg.ResultCode resultCode,
            MobileDevice[] mobileDevices)
        {
            Log.write("DevicesOfIDController getDevicesOfIdResult: " + resultCode.ToString());
            // Marks the server available again before any result handling, for success and failure
            // alike.
            server.setState(IdentityServer.IdentityServerState.ServerStateAvailable);
            if (resultCode == ResultCodeMsg.ResultCode.kResultOK)
            {

               // Runs on the container's UI thread because it creates and binds WPF controls.
               // Array.Sort orders the array in place using MobileDevice's own comparison.
               container.Dispatcher.Invoke(() =>
               {
                   Array.Sort(mobileDevices);
                   elleBexIdDevices = new MobileDevice[mobileDevices.Length];
                    int i = 0;
                    foreach (MobileDevice dev in mobileDevices)
                    {
                        // Example: if this account's device index is 2, the device with index 2
                        // becomes a ThisMobileDevice, and every other device is copied unchanged
                        // at its sorted position.
                        if (!dev.deviceIndex.Equals(identity.getDeviceIndex()))
                        {
                            elleBexIdDevices[i] = dev;
                        }
                        else
                        {
                            elleBexIdDevices[i] = new ThisMobileDevice(dev);
                        }
                         i++;
                    }
                   view = new DevicesOfIDList();
                   view.deviceList.ItemsSource = elleBexIdDevices;
                   container.Content = view;
                });
            }
            else
            {
                // On failure the alert is shown and the user goes back to the account overview
                // without a list.
                UIHelper.showStandardAlertWithTitle(ElleBexIDMessages.messagesTitleForResultCode(resultCode),
                    ElleBexIDMessages.messageContentForResultCode(resultCode));
                backClicked();
            }
        }
        public override void backClicked()
        {
            EditAccountOverview.getInstance().backFromDevices();
        }

        public void deleteClicked(DeviceCell cell)
        {
            // The progress indicator is shown before the request is sent; deleteMobileDeviceResult
            // hides it again.
            container.Dispatcher.Invoke(() =>
            {
                view.startProgress();
            });
            // The label's Content must hold a boxed int; any other content makes this cast throw.
            deleteDeviceWithIndex((int)cell.indexLabel.Content);

        }
        /// <summary>
        /// Overload for the cell of the current device; unlike the DeviceCell overload, it starts
        /// no progress indicator.
        /// </summary>
        public void deleteClicked(ThisDeviceID cell)
        {
            deleteDeviceWithIndex((int)cell.indexLabel.Content);
        }
        private void deleteDeviceWithIndex(int deviceIndex)
        {
            Log.write("DevicesOfIDController deleteDeviceWithIndex: " + deviceIndex);
            // A request to delete the device the app runs on is refused locally with an alert, and
            // nothing is sent to the server.
            if (deviceIndex == identity.getDeviceIndex())
            {
                UIHelper.showStandardAlertWithTitle(SecLocString.getString("device_deleted_active_title"),
                   SecLocString.getString("device_deleted_active_text"));
                return;
            }
            serverAPI = newServerAPIForIdentity(identity);
            serverAPI.setPrivateKey(privateKey);
            serverAPI.deleteMobileDeviceOfIdentity(identity, (uint)deviceIndex);
        }

        public override void deleteMobileDeviceResult(ElleBexIDApi elleBexIDApi, ResultCodeMsg.ResultCode resultCode,
            MobileDevice[] mobileDevices)
        {
            Log.write("DevicesOfIDController deleteMobileDeviceResult: " + resultCode.ToString());
            server.setState(IdentityServer.IdentityServerState.ServerStateAvailable);

            if (resultCode == ResultCodeMsg.ResultCode.kResultOK)
            {
                // The confirmation overlay appears only when the finished task was a device
                // deletion.
                if (elleBexIDApi.getCurrentTask() == ElleBexIDApi.ElleBexIDTask.kElleBexIDTaskDeleteMobileDevice)
                {
                    container.Dispatcher.Invoke(() =>
                    {
                        OverlayMessage.showMessage(SecLocString.getString("ellebexid_showdevices_message_devicedeleted"), view.Content);
                    });
                } 

                // The result carries the device list as it stands after the deletion. The shown
                // list is rebuilt from it the same way as in getDevicesOfIdResult, rather than by
                // removing a single row.
                Array.Sort(mobileDevices);
                container.Dispatcher.Invoke(() =>
                {

                    elleBexIdDevices = new MobileDevice[mobileDevices.Length];
                    int i = 0;
                    foreach (MobileDevice dev in mobileDevices)
                    {
                        if (!dev.deviceIndex.Equals(identity.getDeviceIndex()))
                        {
                            elleBexIdDevices[i] = dev;
                        }
                        else
                        {
                            elleBexIdDevices[i] = new ThisMobileDevice(dev);
                        }
                        i++;
                    }
                    // A new array is assigned and Items.Refresh is called so the existing list
                    // control redraws with the new entries.
                    view.deviceList.ItemsSource = elleBexIdDevices;
                    view.deviceList.Items.Refresh();
                });
                
            }
            else
            {
                UIHelper.showStandardAlertWithTitle(ElleBexIDMessages.messagesTitleForResultCode(resultCode),
                     ElleBexIDMessages.messageContentForResultCode(resultCode));
            }
            // Reached on success and failure alike, so the progress started in deleteClicked ends
            // either way.
            view.stopProgress();
        }

        public override void handleResultCode(ResultCodeMsg.ResultCode resultCode, bool showAlert)
        {
            // The base call runs first with its alert turned off. It sets the account state from
            // the result code, and the isInoperative check below reads that state.
            base.handleResultCode(resultCode, false);

            Log.write("DevicesOfIDController handleResultCode: " + resultCode.ToString());
            if (resultCode == ResultCodeMsg.ResultCode.kResultUserIDNotFound)
            {
                var title = SecLocString.getString("_device_no_longer_belongs_to_id_title");
                var message = SecLocString.getString("_device_no_longer_belongs_to_id_and_disabled");
                UIHelper.showStandardAlertWithTitle(title, message);
            }

            // An account left inoperative by that state is disabled, and the data store is written
            // so the change persists.
            if (identity.isInoperative())
            {
                MobileAuthData.getInstance().disableIdentity(identity);
                MobileAuthData.getInstance().writeData();
            }
            // Every result code that reaches this handler ends on the account list, leaving the
            // device screens.
            AccountList.getInstance().backFromEdit();
        }
    }
}

/*
 * Lists the disabled identities and lets the user tick some of them, then either re-enables them
 * or deletes them after a confirmation. showDisabledAccounts fills the list and installs the
 * control in the host. It must run before any tick or button press, since it creates the ticked
 * list and sets the host. Both actions save the store and return through the container's
 * backFromDisabled.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BrariTro.Model;
using BrariTro.Sources.Tabs;
namespace BrariTro.Tabs.ElleBexIDTab
{
    public partial class DisabledAccountList : UserControl, IToolbar
    {
        private ContentControl container;
        private static DisabledAccountList instance;
        /// <summary>
        /// Accounts ticked so far, kept in tick order; Add does not filter out duplicates.
        /// </summary>
        private List<MobileAuthAccount> choosenAccounts;

        public static DisabledAccountList getInstance()
        {
            return instance;
        }
        
        /// <summary>
        /// Building the control is enough to retitle the main view and leave only a Back button.
        /// </summary>
        public DisabledAccountList()
        {
            InitializeComponent();
            instance = this;
            //Fenstertitel und Knöpfe setzen
            MainView.getInstance().setTitle(SecLocString.getString("disabled_accounts"));
            MainView.getInstance().showNegativeButton(true, SecLocString.getString("back"));
            MainView.getInstance().showPositiveButton(false, false);
        }

        public void showDisabledAccounts(object container1)
        {
            // Rows follow getDisabledAccount order, so a row index maps straight back to an
            // account.
            List<MobileAuthAccount> items = new List<MobileAuthAccount>();                               
            for (int i=0; i < MobileAuthData.getInstance().getDisabledIdentitiesCount(); i++)
            {
                items.Add(MobileAuthData.getInstance().getDisabledAccount(i));
            } 
            choosenAccounts = new List<MobileAuthAccount>();
            this.container = (ContentControl)container1;
            this.container.Dispatcher.Invoke((Action)(() =>
            {
                this.accountList.ItemsSource = items;
                this.container.Content = this;
            }));          
        }

        /// <summary>
        /// Delete removes each ticked account's private key and its disabled entry, then writes the
        /// store once and goes back. With nothing ticked it still saves and returns. Cancel only
        /// closes the dialog.
        /// </summary>
        private void DeleteClicked(object sender, RoutedEventArgs e)
        {
            CustomMessageBox mBox = new CustomMessageBox();
            mBox.setTitle(SecLocString.getString("ellebexid_accountlist_disabledaccounts_alert_title_deleteidentities"));
            mBox.setText(SecLocString.getString("ellebexid_accountlist_disabledaccounts_alert_message_deleteidentities"));
            mBox.addButton("Cancel", (s, re) => {
                mBox.Close();               
            });
            mBox.addButton("Delete", (s, re) => {
                mBox.Close();
                MobileAuthData mda = MobileAuthData.getInstance();
                foreach(MobileAuthAccount acc in choosenAccounts){
                    acc.deletePrivateKey();
                    mda.removeDisableIdentity(acc);                    
                }
                mda.writeData();
                leftToolbarItemClicked(null, null);
            });
            mBox.setStandardIcon();
            mBox.ShowDialog();
        }

        /// <summary>
        /// Re-enables the ticked accounts, saves them and rebuilds the shared AccountList so they
        /// appear there before the view goes back.
        /// </summary>
        private void RestoreClicked(object sender, RoutedEventArgs e)
        {
            
            foreach(MobileAuthAccount acc in choosenAccounts){               
                MobileAuthData.getInstance().enableIdentity(acc);
            }
            MobileAuthData.getInstance().writeData();
            (AccountList.getInstance()).refreshList();
            leftToolbarItemClicked(null, null);
        }

        public void rightToolbarItemClicked(object sender, RoutedEventArgs args) { }

        public void leftToolbarItemClicked(object sender, RoutedEventArgs e)
        {
            ElleBexIDContainer.getInstance().backFromDisabled();
        }
        
        public void addClicked(object sender, RoutedEventArgs e)
        {
            return;
        }


        public void addIdentityToList(IDCellDisabled cell)
        {
            // The selected row gives the disabled-account index, and the selection is then set
            // back to -1 for the next tick.
            int selected = ((DisabledAccountList)(this.container.Content)).accountList.SelectedIndex;
            ((DisabledAccountList)(this.container.Content)).accountList.SelectedIndex = -1;
            choosenAccounts.Add(MobileAuthData.getInstance().getDisabledAccount(selected));
        }


        public void deleteIdentityFromList(IDCellDisabled cell)
        {
            int selected = ((DisabledAccountList)(this.container.Content)).accountList.SelectedIndex;
            ((DisabledAccountList)(this.container.Content)).accountList.SelectedIndex = -1;           
            // Remove drops the first matching entry and leaves the list unchanged if that account
            // was never ticked.
            choosenAccounts.Remove(MobileAuthData.getInstance().getDisabledAccount(selected));
        }
    }
}

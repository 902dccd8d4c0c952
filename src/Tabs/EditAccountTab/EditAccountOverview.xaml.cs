/*
 * Shows the settings of one account as rows, each opening an editing screen in the shared
 * container, and puts itself back in that container when the screen calls one of the backFrom
 * methods. The constructor stores itself as the static instance, so getInstance returns the last
 * one built. Both account and container must be set before any row is clicked, because the row
 * handlers read them only at click time. All six backFrom methods go through showOverview,
 * whatever flag they are given. The toolbar's left button returns to the account list; its right
 * and add buttons do nothing.
 */
using System.Windows;
using System.Windows.Controls;
using BrariTro.Controller;
using BrariTro.Model;
using BrariTro.Sources.Tabs;
using BrariTro.Tabs.ElleBexIDTab;

namespace BrariTro.Tabs.EditAccountTab
{
    /// <summary>
    /// The settings of one ID: a row for each thing that can be edited, each starting its
    /// controller in the container; the controllers come back through the backFrom methods.
    /// </summary>
    public partial class EditAccountOverview : UserControl, IToolbar
    {
        private static EditAccountOverview instance;

        public MobileAuthAccount account;
        public ContentControl container;

        public static EditAccountOverview getInstance()
        {
            return instance;
        }

        public EditAccountOverview()
        {
            InitializeComponent();
            // Overwrites any earlier instance, so callbacks through getInstance reach the newest
            // overview.
            instance = this;
            // The lambdas capture this rather than the field values, so a controller gets whatever
            // account and container hold when the row is clicked, and null if they were never set.
            addRow(mailItem, "edit_email", () => new EditPersonalDataController(account).showMail(container));
            addRow(descriptionItem, "edit_change_desc", () => new EditPersonalDataController(account).showDescription(container));
            addRow(devicesItem, "edit_devices", () => new DevicesOfIDController(account).showDevices(container));
            addRow(keypairItem, "edit_keypair", () => new RegenerateKeypairController(account).showRegenerateKeyPair(container));
            addRow(restorationItem, "edit_restore_settings", () => new RestorationSettingsController(account).showRestoration(container));
            addRow(passwordItem, "edit_change_pass", () => new ChangePasswordController(account).showChangePassword(container));
        }

        private static void addRow(EditAccountItem item, string label, System.Action open)
        {
            item.text.Text = SecLocString.getString(label);
            item.buttonView.Click += (sender, e) => open();
        }

        /// <summary>
        /// Shows the user ID, description and server of the account.
        /// </summary>
        public void setName()
        {
            userIDField.Text = account.getUserID();
            descriptionField.Text = account.getAccountDescription();
            serverField.Text = account.getServerAddressString();
        }

        private void showOverview()
        {
            // Invoke runs the swap on the container's UI thread and blocks until it is done, so a
            // backFrom call from another thread still works.
            container.Dispatcher.Invoke(() =>
            {
                container.Content = this;
                // The fields are re-read after every return, so an edited description shows at
                // once.
                setName();
            });
        }

        public void backFromMail(bool saved)
        {
            showOverview();
        }

        public void backFromDescription(bool saved)
        {
            showOverview();
        }

        public void backFromPassword(bool changed)
        {
            showOverview();
        }

        public void backFromRegenerate(bool created)
        {
            showOverview();
        }

        public void backFromRestoration()
        {
            showOverview();
        }

        public void backFromDevices()
        {
            showOverview();
        }

        public void leftToolbarItemClicked(object sender, RoutedEventArgs e)
        {
            AccountList.getInstance().backFromEdit();
        }

        public void rightToolbarItemClicked(object sender, RoutedEventArgs e)
        {
        }

        public void addClicked(object sender, RoutedEventArgs e)
        {
        }

        private void getsVisible(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The handler also fires when the view is hidden; only becoming visible resets the
            // toolbar.
            if ((bool)e.NewValue)
            {
                MainView.getInstance().showNegativeButton(true, SecLocString.getString("back"));
                MainView.getInstance().showPositiveButton(false, false);
                MainView.getInstance().setTitle(SecLocString.getString("title_activity_edit_account"));
            }
        }
    }
}

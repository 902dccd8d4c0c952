/*
 * A screen listing the IDs that have open portal sessions, driven by RemoteLogoutController.
 * startProgress covers the content and shows the progress indicator, and only stopProgress removes
 * both, so the two calls must come in pairs. On becoming visible the screen shows Back, sets the
 * remote logout title and hides the positive button.
 */
using System.Windows;
using System.Windows.Controls;
using BrariTro.Controller;
using BrariTro.GUI;
using BrariTro.Sources.Tabs;

namespace BrariTro.Tabs.MoreTab.Options.Remote_Logout
{
    /// <summary>
    /// The IDs that have open portal sessions, as the servers report them.
    /// </summary>
    public partial class AccountsWithOpenSessionsList : UserControl, IToolbar
    {
        public AccountsWithOpenSessionsList()
        {
            InitializeComponent();
        }

        public void startProgress()
        {
            CoverView.coverView(this.Content);
            progress.Visibility = Visibility.Visible;
        }

        public void stopProgress()
        {
            CoverView.removeFromView(this.Content);
            progress.Visibility = Visibility.Hidden;
        }

        public void leftToolbarItemClicked(object sender, RoutedEventArgs e)
        {
            // Back is left to the controller, which chooses the next screen.
            RemoteLogoutController.getInstance().backClicked();
        }

        public void rightToolbarItemClicked(object sender, RoutedEventArgs e)
        {
        }

        public void addClicked(object sender, RoutedEventArgs e)
        {
        }

        private void getsVisible(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The handler also fires on hiding; only becoming visible touches the toolbar.
            if ((bool)e.NewValue)
            {
                MainView.getInstance().showNegativeButton(true, SecLocString.getString("back"));
                MainView.getInstance().setTitle(SecLocString.getString("more_remote_logout"));
                MainView.getInstance().showPositiveButton(false, false);
            }
        }
    }
}

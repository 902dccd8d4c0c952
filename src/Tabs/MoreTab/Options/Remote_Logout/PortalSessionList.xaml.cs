/*
 * A screen of the open portal sessions of the chosen IDs, whose log out buttons and back button
 * all report to RemoteLogoutController. While a request runs, startProgress covers the content and
 * shows the indicator until stopProgress removes both.
 */
using System.Windows;
using System.Windows.Controls;
using BrariTro.Controller;
using BrariTro.GUI;
using BrariTro.Sources.Tabs;

namespace BrariTro.Tabs.MoreTab.Options.Remote_Logout
{
    /// <summary>
    /// The open portal sessions of an ID, under a header for each ID, each with a log out button.
    /// </summary>
    public partial class PortalSessionList : UserControl, IToolbar
    {
        public PortalSessionList()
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

        private void logoutClicked(object sender, RoutedEventArgs e)
        {
            // The clicked button is passed on unchanged as sender, so the controller must work out
            // from the button which session it stands for.
            RemoteLogoutController.getInstance().sessionClicked(sender);
        }

        public void leftToolbarItemClicked(object sender, RoutedEventArgs e)
        {
            // This is a different controller method from backClicked, which the ID list uses.
            RemoteLogoutController.getInstance().backOnSessionListClicked();
        }

        public void rightToolbarItemClicked(object sender, RoutedEventArgs e)
        {
        }

        public void addClicked(object sender, RoutedEventArgs e)
        {
        }

        private void getsVisible(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only becoming visible sets the toolbar: Back shown, positive button hidden, remote
            // logout title.
            if ((bool)e.NewValue)
            {
                MainView.getInstance().showNegativeButton(true, SecLocString.getString("back"));
                MainView.getInstance().showPositiveButton(false, false);
                MainView.getInstance().setTitle(SecLocString.getString("more_remote_logout"));
            }
        }
    }
}

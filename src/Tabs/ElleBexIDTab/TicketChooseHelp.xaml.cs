/*
 * A help screen for the access pass choice that can deny the pending sign-in. denyClicked covers
 * the content and shows the progress indicator before asking the chooser to deny. Both stay until
 * stopProgress is called, so every deny needs a matching stopProgress call. Back returns to the
 * chooser, and becoming visible shows Back and hides the positive button.
 */
using System.Windows;
using System.Windows.Controls;
using BrariTro.Controller;
using BrariTro.GUI;
using BrariTro.Sources.Tabs;

namespace BrariTro.Tabs.ElleBexIDTab
{
    /// <summary>
    /// Help for the access pass choice: a sign-in that the user did not start is denied here.
    /// </summary>
    public partial class TicketChooseHelp : UserControl, IToolbar
    {
        public TicketChooseHelp()
        {
            InitializeComponent();
        }

        private void denyClicked(object sender, RoutedEventArgs e)
        {
            CoverView.coverView(this.Content);
            progress.Visibility = Visibility.Visible;
            AuthenticationAccessPassChooser.getInstance().denySession();
        }

        public void stopProgress()
        {
            CoverView.removeFromView(this.Content);
            progress.Visibility = Visibility.Hidden;
        }

        public void leftToolbarItemClicked(object sender, RoutedEventArgs e)
        {
            // The chooser decides which screen replaces this help.
            AuthenticationAccessPassChooser.getInstance().backFromHelp();
        }

        public void rightToolbarItemClicked(object sender, RoutedEventArgs e)
        {
        }

        public void addClicked(object sender, RoutedEventArgs e)
        {
        }

        private void getsVisible(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                MainView.getInstance().showNegativeButton(true, SecLocString.getString("back"));
                MainView.getInstance().showPositiveButton(false, false);
            }
        }
    }
}

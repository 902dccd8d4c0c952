/*
 * This screen shows four pass images, and the first one clicked is reported by its index (0 to 3)
 * to the shared AuthenticationAccessPassChooser. Further clicks are ignored until the choice is
 * reset. The choosen flag acts as that latch: passClicked sets it, and showPasses and stopProgress
 * clear it. Through the Chooser methods, the caller covers the view with a progress indicator
 * while it works, then uncovers it and can show the tags again. Back, the toolbar's left item and
 * help all go to the same chooser instance.
 */
#region Using Directives

using BrariTro.Controller;
using BrariTro.GUI;
using BrariTro.Sources.Tabs;
using BrariTro.Sources.Tabs.ElleBexIDTab;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

#endregion

namespace BrariTro.Tabs.ElleBexIDTab
{
    /// <summary>
    /// Lets the user choose the access pass that confirms an authentication. <br />
    /// Interaction logic for TicketChoose.xaml
    /// </summary>
    public partial class TicketChoose : UserControl, Chooser, IToolbar
    {
        private bool choosen;

        public TicketChoose()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// At least four images are needed, with indexes 0 to 3 filling icon1 to icon4 in order;
        /// fewer entries throw IndexOutOfRangeException. Dispatcher.Invoke waits for the UI update,
        /// so the latch is cleared after the images are in place.
        /// </summary>
        public void showPasses(BitmapImage[] images)
        {
            this.Dispatcher.Invoke((Action)(() =>
            {
                icon1.Source = images[0];
                icon2.Source = images[1];
                icon3.Source = images[2];
                icon4.Source = images[3];
            }));
            this.choosen = false;
        }

        public void addClicked(object sender, RoutedEventArgs e)
        {
        }

        public void rightToolbarItemClicked(object sender, RoutedEventArgs e)
        {
        }

        public void leftToolbarItemClicked(object sender, RoutedEventArgs e)
        {
            this.backClicked(sender, e);
        }

        private void passClicked(object sender, MouseButtonEventArgs e)
        {
            if (!choosen)
            {
                choosen = true;
                // Each pass is matched by either its container or its icon; any other sender falls
                // through to the last branch and counts as index 3.
                if (sender == pass1 || sender == icon1)
                {
                    AuthenticationAccessPassChooser.getInstance().passSelected(0);
                }
                else if (sender == pass2 || sender == icon2)
                {
                    AuthenticationAccessPassChooser.getInstance().passSelected(1);
                }
                else if (sender == pass3 || sender == icon3)
                {
                    AuthenticationAccessPassChooser.getInstance().passSelected(2);
                }
                else
                {
                    AuthenticationAccessPassChooser.getInstance().passSelected(3);
                }
            }
        }

        private void backClicked(object sender, RoutedEventArgs e)
        {
            AuthenticationAccessPassChooser.getInstance().backClicked();
        }
        #region BrariTro.Sources.Tabs.ElleBexIDTab.Chooser

        public void showProgress()
        {
            // Dispatcher.Invoke lets the caller use this from any thread; the tags are hidden
            // while progress shows.
            this.Dispatcher.Invoke((Action)(() =>
            {
                CoverView.coverView(this.Content);
                this.tags.Visibility = Visibility.Hidden;
                this.progress.Visibility = Visibility.Visible;
            }));
        }

        public void stopProgress(bool showTags)
        {
            this.Dispatcher.Invoke((Action)(() =>
            {
                CoverView.removeFromView(this.Content);
                this.tags.Visibility = showTags ? Visibility.Visible : Visibility.Hidden;
                this.progress.Visibility = Visibility.Hidden;
                // Clearing the latch here lets the user pick a pass again once the work has
                // finished.
                this.choosen = false;
            }));
        }

        #endregion

        private void helpClicked(object sender, RoutedEventArgs e)
        {
            AuthenticationAccessPassChooser.getInstance().helpClicked();
        }

        private void mouseEntered(object sender, System.Windows.Input.MouseEventArgs e)
        {
            (sender as Image).Dispatcher.Invoke((Action)(() =>
            {
            }));
        }

        private void mouseLeft(object sender, System.Windows.Input.MouseEventArgs e)
        {
            (sender as Image).Dispatcher.Invoke((Action)(() =>
            {
            }));
        }

        /// <summary>
        /// This runs whenever IsVisible changes, and only becoming visible sets up the shared
        /// toolbar: Cancel is shown and Next is hidden, since a pass is chosen by clicking it.
        /// </summary>
        private void getsVisible(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                MainView.getInstance().showNegativeButton(true, SecLocString.getString("common_button_cancel"));
                MainView.getInstance().showPositiveButton(false, false);
                MainView.getInstance().setTitle(SecLocString.getString("authentication"));
            }
        }
    }
}

/*
 * A user control in the account-editing flow that sets up the shared MainView toolbar when it is
 * constructed and sends back navigation to EditAccountOverview. Its progress methods run their
 * work on the UI thread through the Dispatcher, so background code can call them. startProgress
 * covers the content and shows the spinner, and stopProgress undoes both.
 */
using BrariTro.Controller;
using BrariTro.GUI;
using BrariTro.Model;
using BrariTro.Sources.Tabs;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;

namespace BrariTro.Tabs.EditAccountTab {
    /// <summary>
    /// Interaction logic for DevicesOfIDList.xaml
    /// </summary>
    public partial class DevicesOfIDList : UserControl, IToolbar {

        /// <summary>
        /// The toolbar is set up only in the constructor, so it applies when a new instance is
        /// created. The positive button is hidden, which matches the empty rightToolbarItemClicked.
        /// </summary>
        public DevicesOfIDList() {
            InitializeComponent();
            MainView.getInstance().showNegativeButton(true, SecLocString.getString("back"));
            MainView.getInstance().showPositiveButton(false, false);
            MainView.getInstance().setTitle(SecLocString.getString("edit_devices"));
        }

        public void backClicked(object sender, RoutedEventArgs args) {
            EditAccountOverview.getInstance().backFromDevices();
        }

        public void rightToolbarItemClicked(object sender, RoutedEventArgs e) {
            
        }

        /// <summary>
        /// The left toolbar button and the back button share one path to backFromDevices.
        /// </summary>
        public void leftToolbarItemClicked(object sender, RoutedEventArgs e) {
            backClicked(sender, e);
        }

        public void addClicked(object sender, RoutedEventArgs e) {

        }

        /// <summary>
        /// Dispatcher.Invoke blocks the caller until the UI thread has run the lambda, so calls to
        /// stopProgress and startProgress take effect in the order they are made.
        /// </summary>
        public void stopProgress() {
            this.Dispatcher.Invoke(() => {
                CoverView.removeFromView(this.Content);
                progress.Visibility = Visibility.Hidden;
            });
        }

        public void startProgress() {
            this.Dispatcher.Invoke(() => {
                CoverView.coverView(this.Content);
                progress.Visibility = Visibility.Visible;
            });
        }
    }
}

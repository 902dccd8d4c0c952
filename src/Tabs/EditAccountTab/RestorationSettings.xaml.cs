/*
 * A restoration settings control that sets a done button and a title when it is constructed. It
 * passes its actions to RestorationSettingsController: leaving calls backClicked, and activation
 * calls enableRestorationAtServer(true). toggleButtons lets other code show or hide the activate
 * and decline buttons together.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using BrariTro.Controller;
using BrariTro.GUI;
using BrariTro.Model;
using BrariTro.Sources.Tabs;

namespace BrariTro.Tabs.EditAccountTab {
    /// <summary>
    /// Interaction logic for RestorationSettings.xaml
    /// </summary>
    public partial class RestorationSettings : UserControl, IToolbar {
        
        public RestorationSettings() {
            InitializeComponent();
            MainView.getInstance().showNegativeButton(true, SecLocString.getString("common_button_done"));
            MainView.getInstance().showPositiveButton(false, false);
            MainView.getInstance().setTitle(SecLocString.getString("restoration")); 
        }

        /// <summary>
        /// The done button on the toolbar and any back control in the view use the same controller
        /// call.
        /// </summary>
        public void leftToolbarItemClicked(object sender, RoutedEventArgs e) {
            backClicked(sender, e);
        }

        public void rightToolbarItemClicked(object sender, RoutedEventArgs e) {
            
        }

        public void addClicked(object sender, RoutedEventArgs e) {
            
        }

        private void backClicked(object sender, RoutedEventArgs e) {
            RestorationSettingsController.getInstance().backClicked();
        }

        /// <summary>
        /// Only this button enables restoration; the toolbar buttons just leave the screen.
        /// </summary>
        private void activateClicked(object sender, RoutedEventArgs e) {
            RestorationSettingsController.getInstance().enableRestorationAtServer(true);
        }

        private void onReadAboutClciked(object sender, RoutedEventArgs e) {
            // Opens the restoration manual by passing its web address to Process.Start.
            System.Diagnostics.Process.Start("https://vendor.example/downloads/pdf/Manual_Restore_ID_english.pdf");
        }

        /// <summary>
        /// Hidden keeps the space of both buttons in the layout, so the surrounding elements do not
        /// move when the buttons are toggled.
        /// </summary>
        public void toggleButtons(bool visible) {
            buttonActivate.Visibility = visible ? Visibility.Visible : Visibility.Hidden;
            buttonNoThanks.Visibility = visible ? Visibility.Visible : Visibility.Hidden;
        }
    }
}

/*
 * A WPF user control for the state where restoration is active. Its constructor sets up the shared
 * main view's toolbar with a done button labelled from localized strings, hides the positive
 * button and sets a restoration title. The left toolbar item routes through the back handler to
 * the restoration controller's back action. Deactivation asks the same controller to disable
 * restoration at the server. The copy handler puts the displayed restoration code on the clipboard
 * and relabels the copy button.
 */
using System.Windows;
using System.Windows.Controls;
using BrariTro.Controller;
using BrariTro.Sources.Tabs;
using BrariTro.Resources;
using System.Diagnostics;

namespace BrariTro.Tabs.EditAccountTab
{
    public partial class RestorationSettingsActivated : UserControl, IToolbar
    {
        public RestorationSettingsActivated()
        {
            InitializeComponent();

            MainView.getInstance().showNegativeButton(true, SecLocString.getString("common_button_done"));
            MainView.getInstance().showPositiveButton(false, false);
            MainView.getInstance().setTitle(SecLocString.getString("restoration"));
        }

        public void leftToolbarItemClicked(object sender, RoutedEventArgs e)
        {
            this.backClicked(sender, e);
        }

        public void rightToolbarItemClicked(object sender, RoutedEventArgs e)
        {
            // This method exists to satisfy IToolbar and has no effect in this view.
            return;
        }

        public void addClicked(object sender, RoutedEventArgs e)
        {
            return;
        }

        private void backClicked(object sender, RoutedEventArgs e)
        {
            RestorationSettingsController.getInstance().backClicked();
        }

        private void deactivateClicked(object sender, RoutedEventArgs e)
        {
            RestorationSettingsController.getInstance().enableRestorationAtServer(false);
        }

        private void onReadAboutClciked(object sender, RoutedEventArgs e)
        {
            Process.Start("https://vendor.example/downloads/pdf/Manual_Restore_ID_english.pdf");
        }

        private void copyClicked(object sender, RoutedEventArgs e)
        {
            this.copyButtonText.Text = SecLocString.getString("copied_to_clipboard");
            Clipboard.SetText(this.restorationCode.Text);
        }
    }
}

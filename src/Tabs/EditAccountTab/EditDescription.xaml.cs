/*
 * A description-editing control that sets the shared toolbar's title and save button when it is
 * constructed. It passes its actions to singletons: saving goes to EditPersonalDataController, and
 * leaving goes to EditAccountOverview.
 */
using BrariTro.Controller;
using BrariTro.GUI;
using BrariTro.Sources.Tabs;
using System.Windows;
using System.Windows.Controls;

namespace BrariTro.Tabs.EditAccountTab {
    /// <summary>
    /// Interaction logic for EditDescription.xaml
    /// </summary>
    public partial class EditDescription : UserControl, IToolbar {
        
        public EditDescription() {
            InitializeComponent();
            MainView.getInstance().showPositiveButton(true, false, SecLocString.getString("common_button_save"));
            MainView.getInstance().setTitle(SecLocString.getString("ellebexid_accountinfo_account_description"));
        }

        public void rightToolbarItemClicked(object sender, RoutedEventArgs e) {
            EditPersonalDataController.getInstance().saveDescription();
        }

        /// <summary>
        /// Leaving passes false to backFromDescription, while saving goes to the controller and
        /// does not call this method.
        /// </summary>
        public void leftToolbarItemClicked(object sender, RoutedEventArgs e) {
            EditAccountOverview.getInstance().backFromDescription(false);
        }

        public void addClicked(object sender, RoutedEventArgs e) {
            
        }
    }
}

/*
 * A mail-editing control that sets up the shared toolbar each time it becomes visible, not when it
 * is constructed. The right toolbar button sends the data to the server through
 * EditPersonalDataController, but only when the checkbox is ticked. Otherwise it shows a modal
 * notice and sends nothing. showProgress replaces the form with the progress indicator.
 */
using BrariTro.Controller;
using BrariTro.GUI;
using BrariTro.Sources.Tabs;
using System.Windows;
using System.Windows.Controls;

namespace BrariTro.Tabs.EditAccountTab {
    /// <summary>
    /// Interaction logic for EditMail.xaml
    /// </summary>
    public partial class EditMail : UserControl, IToolbar {

        public EditMail() {
            InitializeComponent();
        }
        
        public void rightToolbarItemClicked(object sender, RoutedEventArgs e) {
            // IsChecked is a nullable bool, so .Value throws if the checkbox is ever in its null
            // state.
            if (checkBox.IsChecked.Value) {
                EditPersonalDataController.getInstance().saveInformationsOnServer();
            } else {
                CustomMessageBox mBox = new CustomMessageBox();
                mBox.setTitle(SecLocString.getString("checkbox_not_checked"));
                mBox.setText(SecLocString.getString("gdpr_continue"));
                // The OK handler closes the box it captured, which ends the ShowDialog call.
                mBox.addButton("OK", (s, re) => {
                    mBox.Close();
                });
                mBox.setStandardIcon();
                mBox.ShowDialog();
            }
        }

        public void leftToolbarItemClicked(object sender, RoutedEventArgs e) {
            EditPersonalDataController.getInstance().backClicked();
        }

        public void addClicked(object sender, RoutedEventArgs e) {
            
        }

        /// <summary>
        /// Hiding the checkbox while progress shows stops it from being changed during the save.
        /// </summary>
        public void showProgress() {
            progress.Visibility = Visibility.Visible;
            description.Visibility = Visibility.Hidden;
            checkBox.Visibility = Visibility.Hidden;
            gdpr_explanation.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// NewValue is true when the control becomes visible. On hiding, the toolbar is left
        /// unchanged.
        /// </summary>
        private void getsVisible(object sender, DependencyPropertyChangedEventArgs e) {
            if ((bool)e.NewValue) {
                MainView.getInstance().showPositiveButton(true, false, SecLocString.getString("common_button_next"));
                MainView.getInstance().showNegativeButton(true, SecLocString.getString("common_button_cancel"));
                MainView.getInstance().setTitle(SecLocString.getString("edit_mail"));
            }
        }
    }
}

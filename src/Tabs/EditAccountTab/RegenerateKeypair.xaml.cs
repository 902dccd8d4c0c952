/*
 * A key-pair regeneration control whose constructor shows a generate button. The title is set
 * again each time the control becomes visible, and both toolbar actions are passed to
 * RegenerateKeypairController.
 */
using System.Windows;
using System.Windows.Controls;
using BrariTro.GUI;
using BrariTro.Sources.Tabs;
using BrariTro.Controller;

namespace BrariTro.Tabs.EditAccountTab {
    /// <summary>
    /// Interaction logic for RegenerateKeypair.xaml
    /// </summary>
    public partial class RegenerateKeypair : UserControl, IToolbar {
        
        public RegenerateKeypair() {
            InitializeComponent();
            MainView.getInstance().showPositiveButton(true, false, SecLocString.getString("generate"));
        }

        public void leftToolbarItemClicked(object sender, RoutedEventArgs e) {
            RegenerateKeypairController.getInstance().backClicked();
        }

        /// <summary>
        /// Once createKeyPair returns, the positive button is hidden, so generation cannot be
        /// started again from this screen's toolbar.
        /// </summary>
        public void rightToolbarItemClicked(object sender, RoutedEventArgs e) {
            RegenerateKeypairController.getInstance().createKeyPair();
            MainView.getInstance().showPositiveButton(false, false);
        }

        public void addClicked(object sender, RoutedEventArgs e) {
            
        }

        /// <summary>
        /// NewValue is true only when the control becomes visible, so the title is set only on
        /// showing.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            if ((bool)e.NewValue) {
                MainView.getInstance().setTitle( SecLocString.getString("title_activity_edit_account"));
            }
        }
    }
}

/*
 * Stands in for the account list when no identity is enabled, offering create and restore buttons
 * and, in edit mode, a trash cell that opens the disabled-accounts list. The left toolbar button
 * switches between these two layouts, and the isBB check keeps the create button hidden in both.
 * Each flow receives the public container field as its host, so it must be set first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BrariTro.Sources.Tabs;
using BrariTro.Model;
using BrariTro.Controller;


namespace BrariTro.Tabs.ElleBexIDTab
{
    public partial class EmptyListView : UserControl, IToolbar
    {
        /// <summary>
        /// Host handed to the registration assistant and the disabled-accounts list; whoever
        /// creates this view sets it.
        /// </summary>
        public ContentControl container;
        public bool editMode;

        /// <summary>
        /// Starts in the normal layout; the trash border and its child are both hidden, as
        /// leftToolbarItemClicked also does.
        /// </summary>
        public EmptyListView()
        {
            InitializeComponent();
            this.trashCell.Visibility = Visibility.Hidden;
            this.trashCell.Child.Visibility = Visibility.Hidden;
            this.newButton.Visibility = Visibility.Visible;
            this.restoreButton.Visibility = Visibility.Visible;
            if (ElleBexerAppProperties.isBB())
            {
                this.newButton.Visibility = Visibility.Hidden;
                this.newButton.Child.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Always opens the create assistant once registration is allowed; under isBB its button is
        /// hidden.
        /// </summary>
        private void newClicked(object sender, RoutedEventArgs e)
        {
            RegisterNewIdentityAssistant ria = new RegisterNewIdentityAssistant(true);
            if (ria.canRegisterNewIdentity())
            {
                ria.container = container;
                ria.showAssistant();
            }
        }       

        public void addClicked(object sender, RoutedEventArgs e)
        {
            newClicked(sender, e);
        }

        /// <summary>
        /// Switches layout according to the current flag, then flips it. The label is written
        /// straight onto the main view's edit button rather than through showNegativeButton, and
        /// isBB hides create again after either switch.
        /// </summary>
        public void leftToolbarItemClicked(object sender, RoutedEventArgs e)
        {
            if (editMode)
            {
                MainView.getInstance().editButtonText.Content = "Edit";                
                trashCell.Visibility = Visibility.Hidden;
                trashCell.Child.Visibility = Visibility.Hidden;
                newButton.Visibility = Visibility.Visible;
                restoreButton.Visibility = Visibility.Visible;
            }else {
                MainView.getInstance().editButtonText.Content = "Done";
                trashCell.Visibility = Visibility.Visible;
                trashCell.Child.Visibility = Visibility.Visible;
                newButton.Visibility = Visibility.Hidden;
                restoreButton.Visibility = Visibility.Hidden;
            }
            editMode = !editMode;
            if (ElleBexerAppProperties.isBB())
            {
                this.newButton.Visibility = Visibility.Hidden;
                this.newButton.Child.Visibility = Visibility.Hidden;
            }
        }

        public void rightToolbarItemClicked(object sender, RoutedEventArgs args) { }
        
        /// <summary>
        /// Opens restoration without the canRegisterNewIdentity check that newClicked applies.
        /// </summary>
        private void restClicked(object sender, RoutedEventArgs e)
        {
            RegisterNewIdentityAssistant ria = new RegisterNewIdentityAssistant(true);
            ria.container = container;
            ria.showRestoreAssistant();
        }

        private void trashClicked(object sender, RoutedEventArgs e)
        {
            DisabledAccountList disabledAccountList = new DisabledAccountList();
            disabledAccountList.showDisabledAccounts(container);
        }
        
        /// <summary>
        /// The left button is offered only when disabled identities exist, since edit mode here
        /// only leads to the trash. The title, the add button and the window height are reset as
        /// well.
        /// </summary>
        private void onVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((Boolean)e.NewValue == true)
            {
                if(MobileAuthData.getInstance().getDisabledIdentitiesCount() > 0)
                    MainView.getInstance().showNegativeButton(true, SecLocString.getString("edit"));
                else
                    MainView.getInstance().showNegativeButton(false, SecLocString.getString("back"));
                MainView.getInstance().showPositiveButton(true, true);
                MainView.getInstance().setTitle(SecLocString.getString("accounts"));
                Application.Current.MainWindow.Height = 544;
            }
        }
    }
}

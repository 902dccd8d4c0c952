/*
 * A support page shown in the More tab's content container, implementing IToolbar. When it becomes
 * visible it shows the main view's back button. Its left toolbar action returns the container to
 * the MoreTab singleton and restores the More title. The right and add actions do nothing.
 */
using BrariTro.Sources.Tabs;
using System;
using System.Net.Mail;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Windows;
using System.Windows.Controls;
using UserControl = System.Windows.Controls.UserControl;

namespace BrariTro.Tabs.MoreTab.Options
{
    /// <summary>
    /// Interaction logic for SupportView.xaml
    /// </summary>
    public partial class SupportView : UserControl, IToolbar
    {
        /// <summary>
        /// The code that shows this view must assign this, because the back action writes to it.
        /// </summary>
        public ContentControl container { get; set; }

        public SupportView()
        {
            InitializeComponent();
        }

        private void getsVisible(object sender, DependencyPropertyChangedEventArgs e)
        {
            if((bool)e.NewValue == true)
            {
                MainView.getInstance().showNegativeButton(true, SecLocString.getString("back"));
            }
        }

        public void leftToolbarItemClicked(Object sender, RoutedEventArgs e)
        {
            container.Content = MoreTab.getInstance();
            MainView.getInstance().toolbarTitle.Content = MainView.MORE_TITLE;
        }

        public void rightToolbarItemClicked(Object sender, RoutedEventArgs e)
        {
        }

        public void addClicked(Object sender, RoutedEventArgs e)
        {
        }
    }
}

using System.Windows;
using System.Windows.Controls;
using BrariTro.Sources.Tabs;

namespace BrariTro.Tabs.EditAccountTab
{
    /// <summary>
    /// Hosts the overview of an ID and the screens that edit it, and hands the toolbar's clicks to
    /// the screen shown.
    /// </summary>
    public partial class EditAccountContainer : UserControl, IToolbar
    {
        public EditAccountContainer()
        {
            InitializeComponent();
            EditAccountOverview overview = new EditAccountOverview();
            overview.container = Container;
            Container.Content = overview;
        }

        public void leftToolbarItemClicked(object sender, RoutedEventArgs e)
        {
            (Container.Content as IToolbar)?.leftToolbarItemClicked(sender, e);
        }

        public void rightToolbarItemClicked(object sender, RoutedEventArgs e)
        {
            (Container.Content as IToolbar)?.rightToolbarItemClicked(sender, e);
        }

        public void addClicked(object sender, RoutedEventArgs e)
        {
            (Container.Content as IToolbar)?.addClicked(sender, e);
        }
    }
}

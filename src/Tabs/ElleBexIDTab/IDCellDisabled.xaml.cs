using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BrariTro.Tabs.ElleBexIDTab
{
    /// <summary>
    /// A disabled ID in the list of disabled IDs; its check box adds it to the IDs to restore or
    /// delete.
    /// </summary>
    public partial class IDCellDisabled : UserControl
    {
        public IDCellDisabled()
        {
            InitializeComponent();
        }

        private void checkedChanged(object sender, RoutedEventArgs e)
        {
            // The list reads the selected row to know which ID this is.
            DependencyObject row = this;
            while (row != null && !(row is ListViewItem))
            {
                row = VisualTreeHelper.GetParent(row);
            }
            if (row != null)
            {
                ((ListViewItem)row).IsSelected = true;
            }
            if (checkBox.IsChecked == true)
            {
                DisabledAccountList.getInstance().addIdentityToList(this);
            }
            else
            {
                DisabledAccountList.getInstance().deleteIdentityFromList(this);
            }
        }
    }
}

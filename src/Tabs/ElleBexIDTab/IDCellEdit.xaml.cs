/*
 * An editable variant of the ID cell that behaves the same way: a click passes the cell to
 * AccountList, and hovering toggles a faint white highlight.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;

namespace BrariTro.Tabs.ElleBexIDTab
{
    public partial class IDCellEdit : UserControl
    {
        public IDCellEdit()
        {
            this.InitializeComponent();
        }

        private void CellClicked(object sender, MouseButtonEventArgs e)
        {
            // This passes an IDCellEdit to the same cellClicked that IDCell uses, so that method
            // must accept both cell types, whether by overload or through a shared base type.
            AccountList.getInstance().cellClicked(this);
        }

        private void mouseEntered(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Alpha 50 of 255 gives roughly 20% opaque white.
            this.Background = new SolidColorBrush(Color.FromArgb(50, 255, 255, 255));
        }

        private void mouseLeft(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.Background = null;
        }

        private void IDCell_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}

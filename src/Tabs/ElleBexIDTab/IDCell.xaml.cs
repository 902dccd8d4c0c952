/*
 * Clickable cell that passes itself to the shared AccountList instance when clicked, and shows a
 * faint white highlight while the mouse is over it.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;

namespace BrariTro.Tabs.ElleBexIDTab
{
    public partial class IDCell : UserControl
    {
        public IDCell()
        {
            this.InitializeComponent();
        }

        private void CellClicked(object sender, MouseButtonEventArgs e)
        {
            AccountList.getInstance().cellClicked(this);
        }

        private void mouseEntered(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Alpha 50 of 255 makes the white about 20% opaque over whatever lies behind the cell.
            this.Background = new SolidColorBrush(Color.FromArgb(50, 255, 255, 255));
        }

        private void mouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // A null background clears the hover highlight completely.
            this.Background = null;
        }
    }
}

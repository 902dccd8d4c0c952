/*
 * Code-behind for a cell user control that only loads its XAML layout and adds no behaviour of its
 * own.
 */
using BrariTro.Model;
using System.Windows;
using System.Windows.Controls;

namespace BrariTro.Tabs.ElleBexIDTab
{
    /// <summary>
    /// Interaction logic for IDCellBase.xaml
    /// </summary>
    public partial class IDCellBase : UserControl
    {
         public IDCellBase()
        {
            InitializeComponent();

        }

    }
}

/*
 * A WPF user control whose mouse-button handler opens a vendor web portal by launching it as an
 * external process.
 */
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Input;

namespace BrariTro.Sources.Tabs.ElleBexIDTab
{
    public partial class Tutorial : UserControl
    {
        public Tutorial()
        {
            InitializeComponent();
        }

        private void openLink(object sender, MouseButtonEventArgs e)
        {
            Process.Start("https://portal.vendor.example/");
        }
    }
}

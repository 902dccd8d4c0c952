using System.Windows.Controls;

namespace BrariTro.Tabs.MoreTab
{
    /// <summary>
    /// The More tab: hosts the More menu and the option screens it opens.
    /// </summary>
    public partial class MoreContainer : UserControl
    {
        public MoreContainer()
        {
            InitializeComponent();
            MoreTab.getInstance().Container = TabContent;
        }
    }
}

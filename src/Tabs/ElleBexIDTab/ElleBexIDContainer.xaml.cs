using System.Windows.Controls;
using BrariTro.Model;

namespace BrariTro.Tabs.ElleBexIDTab
{
    /// <summary>
    /// The IDs tab: hosts the list of IDs, or the empty view while there are none, and the screens
    /// that the list opens.
    /// </summary>
    public partial class ElleBexIDContainer : UserControl
    {
        private static ElleBexIDContainer instance;

        public static ElleBexIDContainer getInstance()
        {
            return instance;
        }

        public ElleBexIDContainer()
        {
            InitializeComponent();
            instance = this;
            refresh();
        }

        /// <summary>
        /// Shows the list of IDs, or the empty view when there are none. The list always gets this
        /// container, as the screens it opens (and links) are shown in it.
        /// </summary>
        public void refresh()
        {
            Container.Dispatcher.Invoke(() =>
            {
                AccountList accountList = AccountList.getInstance();
                accountList.Container = Container;
                if (MobileAuthData.getInstance().getEnabledIdentitiesCount() > 0)
                {
                    accountList.refreshList();
                    Container.Content = accountList;
                }
                else
                {
                    EmptyListView emptyList = new EmptyListView();
                    emptyList.container = Container;
                    Container.Content = emptyList;
                }
            });
        }

        /// <summary>
        /// Restored IDs can turn the empty view into a list, so the view is chosen again.
        /// </summary>
        public void backFromDisabled()
        {
            refresh();
        }
    }
}

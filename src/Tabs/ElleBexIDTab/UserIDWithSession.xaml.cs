using System.Windows.Controls;
using System.Windows.Input;
using BrariTro.Controller;

namespace BrariTro.Tabs.ElleBexIDTab
{
    /// <summary>
    /// An ID with open portal sessions, in the remote logout list; a click lists its sessions.
    /// </summary>
    public partial class UserIDWithSession : UserControl
    {
        public UserIDWithSession()
        {
            InitializeComponent();
        }

        private void cellClicked(object sender, MouseButtonEventArgs e)
        {
            RemoteLogoutController.getInstance().cellClicked(this);
        }
    }
}

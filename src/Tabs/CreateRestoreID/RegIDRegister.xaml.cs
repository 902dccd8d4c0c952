/*
 * Registration view whose constructor hides both shared MainView buttons, so no next or back
 * action is offered from it.
 */
#region

using System.Windows.Controls;

#endregion

namespace BrariTro.Tabs.CreateRestoreID
{
    /// <summary>
    ///     Interaktionslogik für RegIDRegister.xaml
    /// </summary>
    public partial class RegIDRegister : UserControl
    {
        public RegIDRegister()
        {
            InitializeComponent();
            MainView.getInstance().showNegativeButton(false, "");
            MainView.getInstance().showPositiveButton(false, false);
        }
    }
}

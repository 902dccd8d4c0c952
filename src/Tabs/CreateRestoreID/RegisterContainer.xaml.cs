#region

using System.Windows.Controls;

#endregion

namespace BrariTro.Tabs.CreateRestoreID
{
    /// <summary>
    ///     Interaktionslogik für RegisterContainer.xaml
    /// </summary>
    public partial class RegisterContainer : UserControl
    {
        /// <summary>
        /// Only holds the assistantContent slot. This class never sets what the slot shows.
        /// </summary>
        public RegisterContainer()
        {
            InitializeComponent();
        }
    }
}

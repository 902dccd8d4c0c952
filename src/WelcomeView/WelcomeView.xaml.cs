using System.Windows;
using System.Windows.Controls;

namespace BrariTro.WelcomeView
{
    /// <summary>
    /// A welcome screen in the main window; a click goes on to the main view.
    /// </summary>
    public partial class WelcomeView : UserControl
    {
        public MainWindow window;

        public WelcomeView()
        {
            InitializeComponent();
        }

        private void continueClicked(object sender, RoutedEventArgs e)
        {
            window.openMainView();
        }
    }
}

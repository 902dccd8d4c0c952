using BrariTro.Model;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;


namespace BrariTro
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private BrariTro.WelcomeView.WelcomeView welcomeView;
        private MainView mainView;
        private static MainWindow instance;

        /// <summary>
        /// Gives you he instance of MainWindow class
        /// </summary>
        /// <returns>instance of MainWindow class</returns>
        public static MainWindow getInstance()
        {
            if (instance == null)
            {
                Log.write("MainWindow: getInstance: instance is null");
            }
            return instance;
        }

        /// <summary>
        /// Creates the Main Window
        /// </summary>
        public MainWindow()
        {
            Log.write("MainWindow: creating MainWindow");
            InitializeComponent();
            // getInstance returns null, and logs it, until this constructor has run; Main builds
            // the window before Run, so URL handling in OnStartup finds it.
            instance = this;

            // position the window on the top right side of the screen
            this.Top = 0;
            // Work area excludes the taskbar, e.g. 1920 - 400 = 1520 puts the right edge at the
            // screen edge.
            this.Left = (int)SystemParameters.WorkArea.Width - this.Width;

            openMainView();
        }

        /// <summary>
        /// changes the current view to MainView
        /// </summary>
        public void openMainView()
        {
            Log.write("MainWindow: openMainView");
            this.mainView = new MainView();
            this.Content = this.mainView;
        }

        /// <summary>
        /// changes the current view to WelcomeView
        /// </summary>
        public void openWelcomeView()
        {
            this.welcomeView = new WelcomeView.WelcomeView();
            // WelcomeView keeps this window reference to switch views itself.
            this.welcomeView.window = this;
            this.Content = this.welcomeView;
        }

        private void onClosing(object sender, CancelEventArgs e)
        {
            Log.write("MainWindow: onClosing");
            // Data is written on every close; the close is never cancelled here.
            MobileAuthData.getInstance().writeData();
        }
    }
}

/*
 * Acts as the More menu. Each option builds its screen, gives it the shared container and puts it
 * in that container in place of the menu; the video opens in its own window instead. getInstance
 * creates a single MoreTab lazily. Container is null until MoreContainer assigns it, so no option
 * works before then. Remote logout runs through a controller, which hands the menu back through
 * backFromRemoteLogout, and the help view is given the menu so it can return to it.
 */
using System.Windows;
using System.Windows.Controls;
using BrariTro.Controller;
using BrariTro.Sources.Tabs;
using BrariTro.Sources.Tabs.MoreTab;
using BrariTro.Tabs.MoreTab.Options;

namespace BrariTro.Tabs.MoreTab
{
    /// <summary>
    /// The More menu: remote logout, proxy settings, help, support, about and the introduction
    /// video. Each option replaces the menu in the container and comes back to it.
    /// </summary>
    public partial class MoreTab : UserControl, IToolbar
    {
        private static MoreTab instance;

        public ContentControl Container;

        public static MoreTab getInstance()
        {
            if (instance == null)
            {
                // Built on the first call. The constructor does not set instance, so a MoreTab
                // created with new elsewhere is not the one getInstance returns.
                instance = new MoreTab();
            }
            return instance;
        }

        public MoreTab()
        {
            InitializeComponent();
        }

        private void remoteLogoutClicked(object sender, RoutedEventArgs e)
        {
            new RemoteLogoutController(Container).showRemoteLogout();
        }

        private void proxyClicked(object sender, RoutedEventArgs e)
        {
            ProxySettings proxySettings = new ProxySettings();
            proxySettings.container = Container;
            Container.Content = proxySettings;
        }

        private void helpClicked(object sender, RoutedEventArgs e)
        {
            HelpView helpView = new HelpView();
            helpView.container = Container;
            // Unlike the other options, help also needs the menu itself, because its answers lead
            // back through it.
            helpView.moreView = this;
            Container.Content = helpView;
        }

        private void supportClicked(object sender, RoutedEventArgs e)
        {
            SupportView supportView = new SupportView();
            supportView.container = Container;
            Container.Content = supportView;
        }

        private void aboutClicked(object sender, RoutedEventArgs e)
        {
            AboutEllebexApp about = new AboutEllebexApp();
            about.container = Container;
            Container.Content = about;
        }

        private void videoClicked(object sender, RoutedEventArgs e)
        {
            // The video plays in a separate window, so the menu stays in the container while it
            // plays.
            MoviePlayer player = new MoviePlayer();
            player.Show();
            player.signInVideo();
        }

        /// <summary>
        /// Called by remote logout when it ends.
        /// </summary>
        public void backFromRemoteLogout()
        {
            // The controller may call this off the UI thread; Invoke marshals the swap onto that
            // thread and waits for it.
            Container.Dispatcher.Invoke(() => Container.Content = this);
        }

        public void leftToolbarItemClicked(object sender, RoutedEventArgs e)
        {
        }

        public void rightToolbarItemClicked(object sender, RoutedEventArgs e)
        {
        }

        public void addClicked(object sender, RoutedEventArgs e)
        {
        }

        private void getsVisible(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // The menu is a top-level screen: no back button, no positive button and a fixed
                // title.
                MainView.getInstance().showNegativeButton(false, "");
                MainView.getInstance().showPositiveButton(false, false);
                MainView.getInstance().setTitle(MainView.MORE_TITLE);
            }
        }
    }
}

/*
 * Edits the application's proxy settings: on construction it copies the stored host, port, user,
 * password and usage code from the InternalStorage singleton into text fields and three radio
 * buttons. The usage code is 0 for no proxy, 1 for automatic and 2 for manual, and only manual
 * shows the bottom grid. Checking a radio button, toggling the control's visibility or pressing
 * the left toolbar item writes the form back through setProxySettings. Before storing, empty
 * fields become null and a missing or non-numeric port becomes 0.
 */
using System;
using System.Net;

namespace BrariTro.Sources.Tabs.MoreTab
{
    using BrariTro.Storage;
    /// <summary>
    /// Interaktionslogik für ProxySettings.xaml
    /// </summary>
    public partial class ProxySettings : System.Windows.Controls.UserControl, IToolbar
    {
        /// <summary>
        /// Host whose Content is replaced by the More tab in leftToolbarItemClicked, so it must be
        /// set before that item is pressed.
        /// </summary>
        public System.Windows.Controls.ContentControl container { get; set; }

        public ProxySettings()
        {
            InitializeComponent();
            // Runs after InitializeComponent because FindName can only locate elements that call
            // creates.
            instantiateValues();

    }

    /// <summary>
    /// A stored port of 0 is shown as an empty field, mirroring the save paths, which store 0 for
    /// an empty port.
    /// </summary>
    private void instantiateValues() {
         ((System.Windows.Controls.TextBox)this.FindName("hostField")).Text = InternalStorage.getInstance().getProxyHost();
         ((System.Windows.Controls.TextBox)this.FindName("portField")).Text = (InternalStorage.getInstance().getProxyPort() == 0) ? "" : InternalStorage.getInstance().getProxyPort()+"";
         ((System.Windows.Controls.TextBox)this.FindName("userField")).Text = InternalStorage.getInstance().getProxyUser();
         ((System.Windows.Controls.TextBox)this.FindName("passField")).Text = InternalStorage.getInstance().getProxyPassword();
                      int storedProxyUsage = InternalStorage.getInstance().getProxyUsage();
         System.Windows.Controls.RadioButton noProxyButton = ((System.Windows.Controls.RadioButton)this.FindName("noProxyButton"));
         System.Windows.Controls.RadioButton autoProxyButton = ((System.Windows.Controls.RadioButton)this.FindName("autoProxyButton"));
         System.Windows.Controls.RadioButton manualProxyButton = ((System.Windows.Controls.RadioButton)this.FindName("manualProxyButton"));
         System.Windows.Controls.Grid bottomGrid = ((System.Windows.Controls.Grid)this.FindName("bottomGrid"));
            // All buttons are cleared and the grid hidden first, so only the case chosen below
            // checks one button and only manual mode reveals the grid.
            noProxyButton.IsChecked = false;
            autoProxyButton.IsChecked = false;
            manualProxyButton.IsChecked = false;
                    bottomGrid.Visibility = System.Windows.Visibility.Hidden;

         switch (storedProxyUsage)
            {
                case 0:
                    noProxyButton.IsChecked = true;
                    break;
                case 1:
                    autoProxyButton.IsChecked = true;
                    break;
                case 2:
                        manualProxyButton.IsChecked = true;
                        bottomGrid.Visibility = System.Windows.Visibility.Visible;
                    break;
                // Codes outside 0 to 2 fall back to no proxy; for example, a stored 5 checks
                // noProxyButton and leaves the grid hidden.
                default:
                        noProxyButton.IsChecked = true;
                        break;
            }
        }

    public void leftToolbarItemClicked(object sender, System.Windows.RoutedEventArgs e)
    {
        // Saves the form before swapping back to the More tab, so edits survive the navigation.
        saveButton_Click(null, null);
        container.Content = BrariTro.Tabs.MoreTab.MoreTab.getInstance();
        MainView.getInstance().toolbarTitle.Content = MainView.MORE_TITLE;

    }

    public void rightToolbarItemClicked(object sender, System.Windows.RoutedEventArgs e)
    {
    }

    public void addClicked(object sender, System.Windows.RoutedEventArgs e)
    {
    }

    /// <summary>
    /// Fires both when the control is shown and when it is hidden and saves each time; only when
    /// NewValue is true does it set the back button and title.
    /// </summary>
    private void getsVisible(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
    {
        saveButton_Click(null, null);
        if ((bool)e.NewValue)
        {
            MainView.getInstance().showNegativeButton(true, SecLocString.getString("back"));
            MainView.getInstance().setTitle(SecLocString.getString("proxy_settings"));
        }
    }

    /// <summary>
    /// Shared handler for the three radio buttons that stores immediately, taking the usage code
    /// from the sender's name; any sender named neither noProxyButton nor autoProxyButton counts as
    /// manual.
    /// </summary>
    private void HandleRadioButton(object sender, System.Windows.RoutedEventArgs e)
    {
        string hostString = ((System.Windows.Controls.TextBox)this.FindName("hostField")).Text;
        string portString = ((System.Windows.Controls.TextBox)this.FindName("portField")).Text;
        string userString = ((System.Windows.Controls.TextBox)this.FindName("userField")).Text;
        string passString = ((System.Windows.Controls.TextBox)this.FindName("passField")).Text;
        if (hostString.Equals(""))
                hostString = null;
        if (portString.Equals(""))
                portString = null;
        if (userString.Equals(""))
                userString = null;
        if (passString.Equals(""))
                passString = null;

        int portInt;
        // TryParse fails on null, so an empty field yields 0, while "8080" yields 8080.
        if (!Int32.TryParse(portString, out portInt))
                  portInt = 0;

        System.Windows.Controls.RadioButton currentRadioButton = sender as System.Windows.Controls.RadioButton;
         if (currentRadioButton.Name.Equals("noProxyButton"))
       {
            bottomGrid.Visibility = System.Windows.Visibility.Hidden;
                  InternalStorage.getInstance().setProxySettings(0, hostString, portInt, userString, passString);
        }
        else
        {
            if (currentRadioButton.Name.Equals("autoProxyButton"))
         {
            bottomGrid.Visibility = System.Windows.Visibility.Hidden;
                  InternalStorage.getInstance().setProxySettings(1, hostString, portInt, userString, passString);
                  // Automatic mode is stored first, then an alert shows the message text returned
                  // by autoDetectWebProxy.
                  UIHelper.showStandardAlertWithTitle(SecLocString.getString("auto_detect_proxy"), autoDetectWebProxy());
         }
         else
         {
            bottomGrid.Visibility = System.Windows.Visibility.Visible;
                  InternalStorage.getInstance().setProxySettings(2, hostString, portInt, userString, passString);
         }
      }
    }


   /// <summary>
   /// Normalises the fields the same way as HandleRadioButton, but takes the usage code from
   /// whichever radio button is checked; if none is, the code stays 0.
   /// </summary>
   private void saveButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            string hostString = ((System.Windows.Controls.TextBox)this.FindName("hostField")).Text;
            string portString = ((System.Windows.Controls.TextBox)this.FindName("portField")).Text;
            string userString = ((System.Windows.Controls.TextBox)this.FindName("userField")).Text;
            string passString = ((System.Windows.Controls.TextBox)this.FindName("passField")).Text;
            if (hostString.Equals(""))
                hostString = null;
            if (portString.Equals(""))
                portString = null;
            if (userString.Equals(""))
                userString = null;
            if (passString.Equals(""))
                passString = null;
            
            int portInt;
            if (!Int32.TryParse(portString, out portInt))
                  portInt = 0;

           System.Windows.Controls.RadioButton noProxyButton = ((System.Windows.Controls.RadioButton)this.FindName("noProxyButton"));
           System.Windows.Controls.RadioButton autoProxyButton = ((System.Windows.Controls.RadioButton)this.FindName("autoProxyButton"));
           System.Windows.Controls.RadioButton manualProxyButton = ((System.Windows.Controls.RadioButton)this.FindName("manualProxyButton"));

           int proxyUsage = 0;
           // IsChecked is a nullable bool and Value throws when it is null, so each button needs a
           // definite state, which instantiateValues provides.
           if (noProxyButton.IsChecked.Value)
               proxyUsage = 0;
           else if (autoProxyButton.IsChecked.Value)
               proxyUsage = 1;
           else if (manualProxyButton.IsChecked.Value)
               proxyUsage = 2;

           InternalStorage.getInstance().setProxySettings(proxyUsage, hostString, portInt, userString, passString);
       }

       /// <summary>
       /// Returns display text, not a proxy: the found text followed by the proxy URI, the
       /// cant_detect text when no address is found or any step throws, or null when no default
       /// proxy exists.
       /// </summary>
       public String autoDetectWebProxy() {
          try
          {
               IWebProxy iwp = WebRequest.DefaultWebProxy;
               if (iwp == null)
                  return null;

               // Reads the non-public instance property WebProxy through reflection; if the
               // runtime type lacks it, GetProperty returns null, and the exception from GetValue
               // is caught below.
               WebProxy wp = (WebProxy) iwp.GetType().GetProperty("WebProxy", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(iwp, null);
               if (wp != null && wp.Address != null && wp.Address.AbsoluteUri != String.Empty) {
                   return SecLocString.getString("found_proxy_at")+" "+wp.Address.AbsoluteUri;
               }
               else
                  return SecLocString.getString("cant_detect_proxy");
          }
          catch (Exception e)
          {
               Log.write("ProxySettings.autoDetectWebProxy: " + e);
               return SecLocString.getString("cant_detect_proxy");
          }
       }
         /// <summary>
         /// Marking the input event handled rejects any typed text containing a non-digit, so "80"
         /// is accepted and "8a" is blocked.
         /// </summary>
         private void NumberValidationTextBox(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

    }
}

using BrariTro.Sources.Tabs;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BrariTro.Tabs.MoreTab.Options
{
    /// <summary>
    /// Interaction logic for AboutEllebexApp.xaml
    /// </summary>
    public partial class AboutEllebexApp : UserControl, IToolbar
    {
        // The way the Version string is save looks like this:
        // Major.Minor.Build.Revision

        private int numOfClicks;


        /// <summary>
        /// The code that navigates here sets this; the back action writes to it, so it must be
        /// assigned before that click.
        /// </summary>
        public ContentControl container { get; set; }
        public AboutEllebexApp()
        {
            InitializeComponent();
            copyrightView.Text = copyright();
            versionView.Text = version();
            numOfClicks = 0;
        }

        private string copyright()
        {
            // The symbol is built from a hex code point that is parsed as UInt16 and turned into a
            // one-character string.
            return "Copyright " + char.ConvertFromUtf32(UInt16.Parse("00A9", NumberStyles.HexNumber)) + " 2012-2020\nElleBex Technologies Inc.\nAll Rights Reserved.";
        }

        private string version()
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            return version.Major + "." + version.Minor + "." + version.Build + "." + version.Revision;
        }


        public void leftToolbarItemClicked(Object sender, RoutedEventArgs e)
        {
            container.Content = MoreTab.getInstance();
            MainView.getInstance().toolbarTitle.Content = MainView.MORE_TITLE;
        }

        public void rightToolbarItemClicked(Object sender, RoutedEventArgs e)
        {
        }

        public void addClicked(Object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// This runs on each visibility change, but only the change to visible sets the back button
        /// and the localized title.
        /// </summary>
        private void getsVisible(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == true)
            {
                MainView v = MainView.getInstance();
                v.showNegativeButton(true, SecLocString.getString("back"));
                v.setTitle(SecLocString.getString("more_about_textview"));
            }
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            numOfClicks++;

            // Clicks 1 to 9 only count; the tenth click makes the count 10, resets it and opens
            // the log, so every tenth click opens it.
            if(numOfClicks > 9)
            {
                numOfClicks = 0;
                // Open the log file
                try
                {
                    String personalFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    personalFolder = Path.Combine(personalFolder, "ElleBex ID");
                    String log = Path.Combine(personalFolder, "Log.txt");

                    // Passing a file path lets the shell open it with its associated program; any
                    // failure is logged and shown in an alert.
                    Process.Start(log);
                }
                catch (Exception ex)
                {
                    Log.write(ex);

                    UIHelper.showStandardAlertWithTitle("Error Showing Log", "There was an error showing the log file. Please try to locate it manually under AppData in the user directory.");
                }
            }
        }
    }
}

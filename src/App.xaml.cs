using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Windows;
using BrariTro;
using Microsoft.Win32;
using Microsoft.Shell;
using System.Windows.Controls;


namespace BrariTro
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application, ISingleInstanceApp
    {
        private const string UriScheme = "com.ellebex.ellebexid";

        private App()
        {
            InitializeComponent();
        }

        /// <summary>
        /// WPF requires the UI thread to be single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // application is started. Check if the application is already running
            if (SingleInstance<App>.InitializeAsFirstInstance("BrariTroAppName"))
            {
                // Only the first instance gets here; a later copy hands its arguments to this one
                // through SignalExternalCommandLineArgs and then exits Main without building an
                // App.
                Log.write("Starting first instance of app");

                // The App constructor sets Application.Current, so it must exist before the
                // dispatcher handler below is attached.
                var application = new App();
                var mainWindow = new MainWindow();

                //error handling
                Application.Current.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(Current_DispatcherUnhandledException);
                // This event cannot mark the exception handled, so the process still terminates
                // after the dialog whatever the user answers.
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(App.ExceptionHandler);

                // Call the Run method on application
                application.Run(mainWindow);



                // Allow single instance code to perform cleanup operations
                SingleInstance<App>.Cleanup();
            }
        }


        /// <summary>
        /// handles exceptions and asks the user what to do in that case
        /// </summary>
        private static void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            Log.write("Unhandled Exception caught: " + e.Exception.ToString());
            MessageBoxResult result = MessageBox.Show("An unexpected application error occurred:" + e.Exception.Message + "\n\nPlease contact the support.\n\nDo you want to close the application?",
                  "An unexpected application error occurred.", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);

            if (result == MessageBoxResult.Yes)
            {
                Log.write("Shuting down app because of unhandled exception");
                Application.Current.Shutdown();
            }

            // Marking it handled keeps the app running when the user picks No or Cancel.
            e.Handled = true;
        }

        private static void ExceptionHandler(object sender, UnhandledExceptionEventArgs args)
        {
            Exception exp = (Exception)args.ExceptionObject;
            Log.write("Unhandled Exception caught : " + exp.ToString());
            MessageBoxResult result = MessageBox.Show("An unexpected application error occurred:" + exp.Message + "\n\nPlease contact the support.\n\nDo you want to close the application?",
                  "An unexpected application error occurred.", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);

            if (result == MessageBoxResult.Yes)
            {
                Log.write("Shuting down app because of unhandled exception");
                Application.Current.Shutdown();
            }
        }



        /// <summary>
        /// The trash row of the ID list in edit mode opens the disabled IDs.
        /// </summary>
        private void trashClicked(object sender, RoutedEventArgs e)
        {
            BrariTro.Tabs.ElleBexIDTab.AccountList.getInstance().clickedTrash();
        }

        #region ISingleInstanceApp Members

        /// <summary>
        /// Handles other instances that are started
        /// </summary>
        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            Log.write("2nd instance of App started and called first instance");
            // Index 0 is skipped here and treated as the program path, while OnStartup reads
            // e.Args[0] because StartupEventArgs.Args holds no program path.
            if (args.Count > 1)
            {
                // handle command line arguments of second instance
                tryToGetURL(args[1]);
            }
            else
            {
                Log.write("No URL given as parameter from 2nd instance");
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Check if the app is started with a URL as parameter
        /// </summary>
        private void tryToGetURL(string arg)
        {
            Uri uri;
            // Scheme and host are compared without regard to case; the query (password, codes,
            // user ID, e-mail) is passed on as given.
            if (Uri.TryCreate(arg, UriKind.Absolute, out uri) &&
                String.Equals(uri.Scheme, UriScheme, StringComparison.OrdinalIgnoreCase))
            {
                // The query may hold a password and a restore code, so only the action is logged.
                Log.write("Started with URL: " + uri.GetLeftPart(UriPartial.Path));
                // The window is switched to tab 0, shown and activated before parsing, so the
                // account is added while the window is visible.
                MainView.getInstance().changeTab(0);
                BrariTro.MainWindow.getInstance().Show();
                BrariTro.MainWindow.getInstance().Activate();
                Log.write("Brought App to Foreground");
                BrariTro.Tabs.ElleBexIDTab.AccountList.getInstance().parseURL(uri);
            }
            else
            {
                Log.write("Commandline argument is not an URL: " + arg);
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Log.write("App OnStartup");
            Log.write(getOsVersion());
            Log.write(".NET Version: " + GetNetVersion());            
            Log.write("CurrentUICulture: " +  System.Threading.Thread.CurrentThread.CurrentUICulture);

            // The key is rewritten on every start, so the command follows the exe if it moves;
            // HKEY_CURRENT_USER needs no admin rights.
            RegisterUriScheme();

            if (e.Args.Length > 0)
            {
                // handle command line arguments of first process
                this.tryToGetURL(e.Args[0]);
            }
            else
            {
                Log.write("No URL given as parameter");
            }

            
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            Log.write("App OnExit");
        }

        
        private string getOsVersion()
        {
            // A missing value falls back to the empty default, leaving an empty segment in the
            // result.
            string productName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName", "").ToString();
            string releaseId = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ReleaseId", "").ToString();
            string privateVersion = System.Environment.OSVersion.VersionString;
            return productName + " " + releaseId + " (" + privateVersion + ")";
        }

        /*
         * Registers the app at startup as com.ellebex.ellebexid at the windows registry
         *
         * HKEY_CURRENT_USER\\Software\\Classes
         * 		com.ellebex.ellebexid   (REG_SZ)	URL:ElleBex ID Protocol
         * 			URL Protocol 		(REG_SZ)	(empty string -> default)
         * 			DefaultIcon			(key)
         * 				(Default) 	(REG_SZ)	path to icon file including path at the end
         * 			shell 				(key)
         * 				open 			(key)
         * 					command 		(key)
         * 						(Default) 	(REG_SZ)	location of the exe in quotes + %1
         */
        public void RegisterUriScheme()
        {
            var appPath = typeof(App).Assembly.Location;
            string keyName = @"SOFTWARE\Classes\" + UriScheme;
            Log.write("Setting URL Schema registry key HKEY_CURRENT_USER\\Software\\Classes\\" + UriScheme + " for " + appPath);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyName))
            {
                key.SetValue("", "URL:ElleBex ID Protocol");
                // The empty "URL Protocol" value is what marks this key as a URL protocol handler
                // for Windows.
                key.SetValue("URL Protocol", "");
                using (RegistryKey iconKey = key.CreateSubKey("DefaultIcon"))
                    iconKey.SetValue("", appPath + ",1");
                using (RegistryKey commandKey = key.CreateSubKey(@"shell\open\command"))
                    commandKey.SetValue("", @"""" + appPath + @""" ""%1""");
            }
        }

        /// <summary>
        /// Gets .NET version
        /// </summary>
        public static Version GetNetVersion()
        {
            // The older lookup is used only when v4\Full has no Release value.
            return GetVersionHigher4() ?? GetVersionLowerOr4();
        }


        private static Version GetVersionLowerOr4()
        {
            using (var ndpKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP"))
            {
                // Takes the last subkey name and drops its first character, e.g. "v3.5" gives
                // "3.5", and "v4" gives 4.0 through the integer branch.
                var stringVersion = ndpKey?.GetSubKeyNames().LastOrDefault()?.Remove(0, 1);

                if (string.IsNullOrEmpty(stringVersion))
                    return null;

                return stringVersion.Contains('.')
                    ? new Version(stringVersion)
                    : new Version(Convert.ToInt32(stringVersion), 0);
            }
        }

        private static Version GetVersionHigher4()
        {
            using (var ndpKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full"))
            {
                var result = ndpKey?.GetValue("Release");
                if (result == null)
                    return null;

                var check45 = Convert.ToInt32(result);

                // Thresholds are each version's minimum Release number, tested highest first so
                // the first match wins, e.g. 394802 gives 4.6.2; anything below 378675 counts as
                // 4.5.
                if (check45 >= 461308)// 4.7.1
                    return new Version(4, 7, 1);
                if (check45 >= 460798)
                    return new Version(4, 7);
                if (check45 >= 394747)
                    return new Version(4, 6, 2);
                if (check45 >= 394254)
                    return new Version(4, 6, 1);
                if (check45 >= 381029)
                    return new Version(4, 6);
                if (check45 >= 379893)
                    return new Version(4, 5, 2);
                if (check45 >= 378675)
                    return new Version(4, 5, 1);

                return new Version(4, 5);
            }
        }
    }
}

/*
 * Shows the enabled identities as a list, switches it between a normal and an edit view, and sends
 * taps, edit-mode toggles and incoming URLs on to the authentication, editing, trash,
 * keypair-regeneration and registration views. The control sits in a host ContentControl set
 * through Container, and most views it opens are given that same host. The backFrom methods later
 * put this control back as the host's content. A list row is turned back into an account by its
 * position among the enabled accounts, so refreshList must keep adding them in the store's enabled
 * order.
 */
using BrariTro.Controller;
using BrariTro.GUI;
using BrariTro.Model;
using BrariTro.Sources.Tabs;
using BrariTro.Sources.Util;
using BrariTro.Storage;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Uri = System.Uri;


namespace BrariTro.Tabs.ElleBexIDTab
{
    public partial class AccountList : UserControl, IToolbar
    {

        /// <summary>
        /// Host whose Content switches between this list and the views it opens; null until the
        /// Container setter runs.
        /// </summary>
        private ContentControl _container;
        public ContentControl Container { get { return this._container; } set { this._container = value; } }
        private const int HEIGHT_OF_HEADER = 183;
        private const int HEIGHT_OF_CELL = 143;
        private const int HEIGHT_OF_TRASH = 83;
        /// <summary>
        /// Window height set before the authentication, edit and registration views are shown;
        /// other paths write the same 544 as a literal.
        /// </summary>
        private const int MainWindowDefaultSize = 544;
        /// <summary>
        /// True while rows use the edit templates and the trash entry may be present; only
        /// backClicked flips it.
        /// </summary>
        public bool inEditMode;

        private static AccountList instance;

        /// <summary>
        /// Returns the most recently built list, or builds one if none exists; since the
        /// constructor also assigns instance, a list created from XAML is the one later callers
        /// get.
        /// </summary>
        public static AccountList getInstance()
        {
            if(instance == null)
            {
                instance = new AccountList();
                return instance;
            }
            else
            {
                return instance;
            }
        }
        
        public AccountList()
        {
            InitializeComponent();
            instance = this;
            refreshList();
            inEditMode = false;
            // Set after refreshList has bound the items; false picks the normal templates,
            // matching the non-edit branch of backClicked.
            accountList.ItemTemplateSelector = new TemplateSelector(false);
            Log.write("Created AccountList");
        }
        
        /// <summary>
        /// Opens registration only if the assistant allows another identity; when isBB holds, the
        /// restore assistant is shown instead of the create one.
        /// </summary>
        public void addClicked(object sender, RoutedEventArgs e)
        {
            RegisterNewIdentityAssistant ria = new RegisterNewIdentityAssistant(true);
            if (ria.canRegisterNewIdentity())
            {
                ria.container = _container;
                if (ElleBexerAppProperties.isBB())
                {
                    ria.showRestoreAssistant();
                }
                else
                {
                    ria.showAssistant();
                }
            }
        }
        
        /// <summary>
        /// The left toolbar button is the Edit/Done toggle.
        /// </summary>
        public void leftToolbarItemClicked(object sender, RoutedEventArgs args)
        {
            backClicked(sender, args);
        }

        public void rightToolbarItemClicked(object sender, RoutedEventArgs args)
       {
        }
        
        // called when container gets visible again
        private void getsVisible(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Coming back into view while still in edit mode toggles edit mode off, which resets
            // the buttons and rebuilds the list; otherwise only the title and buttons are set. The
            // window height is reset in both cases.
            if ((Boolean)e.NewValue == true)
            {
                if (inEditMode)
                {
                    backClicked(null, null);
                }
                else
                {
                    //Fenstertitel und Buttons setzen
                    MainView.getInstance().setTitle(SecLocString.getString("accounts"));
                    MainView.getInstance().showNegativeButton(true, SecLocString.getString("edit"));
                    MainView.getInstance().showPositiveButton(true, true);
                }
                resize();
            }
        }
        
        public void refreshList()
        {            
           // Built as a list of objects so that account rows, the tutorial entry and, later, the
           // trash entry can share one ItemsSource.
           List<Object> items = new List<Object>();
           //doing filtering
           MobileAuthData.getInstance().readData();
           // Reads the store first, then adds the enabled accounts in index order, so row i shows
           // getEnabledAccount(i). With three accounts and the tutorial on, there are four rows
           // and the tutorial is row 3.
           for (int i = 0; i < MobileAuthData.getInstance().getEnabledIdentitiesCount(); i++)
           {
              items.Add(MobileAuthData.getInstance().getEnabledAccount(i));
           } 
           //insert TutorialProxy
           if (!ElleBexerAppProperties.isBB() && InternalStorage.getInstance().showTutorial())
           {
               items.Add(new TutorialProxy());
           }
           // Binding runs on the list's dispatcher, so a refresh can be requested from any thread.
           this.accountList.Dispatcher.Invoke((Action)(() =>
           {
               this.accountList.ItemsSource = items;
               this.accountList.Items.Refresh();
           }));
           
        }
        
        
        /// <summary>
        /// IDCell was clicked, so starts authentication
        /// </summary>
        /// <param name="cell"></param>
        public void cellClicked(IDCell cell)
        {
            // Ignores the click unless this list is the host's current content, so a click that
            // arrives after another view has taken the host does nothing.
            if(_container.Content.GetType() != typeof(AccountList))
                return;
            // The selected row index is used directly as the enabled-account index, which relies
            // on refreshList putting all accounts ahead of any other entry.
            int selected = ((AccountList)(this._container.Content)).accountList.SelectedIndex;
            MobileAuthAccount thisAccount = MobileAuthData.getInstance().getEnabledAccount(selected);
            Log.write("Clicked on ID Cell " + this.accountList.SelectedIndex + ": " + thisAccount.ToString());
            // Is Locked? Ask for KeyPairExchange.
            if (thisAccount.needsKeypairExchange())
            {
                CustomMessageBox mBox = new CustomMessageBox();
                mBox.setTitle(SecLocString.getString("ellebexid_locked"));
                mBox.setText(String.Format(SecLocString.getString("ellebexid_message_content_remoteidentitystate_locked"), thisAccount.userID));
                mBox.addOKButton();
                mBox.addButton(SecLocString.getString("common_button_newkeypair"), createNewKeypair);
                mBox.setStandardIcon();
                mBox.ShowDialog();
            }
            else
            {
                Application.Current.MainWindow.Height = MainWindowDefaultSize;
                AuthenticationAccessPassChooser aapc = new AuthenticationAccessPassChooser();
                aapc.Container = this._container;
                aapc.viewBefore = this;
                aapc.startPasswordInputForIdentity(thisAccount);
            }

        }

        /// <summary>
        /// Opens editing for the selected account. The index is read inside the dispatcher call,
        /// before the edit container replaces this list in the host, and is then handed to the
        /// overview shown inside that container before setName runs.
        /// </summary>
        public void cellClicked(IDCellEdit cell)
        {
            Log.write("Clicked on Edit Cell " + this.accountList.SelectedIndex + ": " + MobileAuthData.getInstance().getEnabledAccount(this.accountList.SelectedIndex));
            Application.Current.MainWindow.Height = MainWindowDefaultSize;
            this._container.Dispatcher.Invoke((Action)(() =>
            {
                int selected = this.accountList.SelectedIndex;
                EditAccountTab.EditAccountContainer eAC = new EditAccountTab.EditAccountContainer();
                this._container.Content = eAC;                
                ((EditAccountTab.EditAccountOverview)eAC.Container.Content).account = MobileAuthData.getInstance().getEnabledAccount(selected);
                ((EditAccountTab.EditAccountOverview)eAC.Container.Content).setName();
            }));
        }

        /// <summary>
        /// Entering edit mode turns the left button into Done, hides the add button, adds a trash
        /// entry when disabled accounts exist and switches to the edit templates. Leaving it
        /// restores the buttons and rebuilds the list, which drops the trash entry again.
        /// </summary>
        public void backClicked(object sender, RoutedEventArgs e)
        {
            inEditMode = !inEditMode;
            Log.write("AccountList: Toggle Edit Mode " + inEditMode);
            this._container.Dispatcher.Invoke((Action)(() =>
            {
                if (inEditMode)
                {
                    MainView.getInstance().showNegativeButton(true, SecLocString.getString("common_button_done"));
                    MainView.getInstance().showPositiveButton(false, false);
                    // The trash entry is appended to the bound list in place and is not part of
                    // the store; the cast holds because refreshList always binds a List of
                    // objects.
                    if (MobileAuthData.getInstance().hasDisabledAccounts())
                    {
                        ((List<Object>)this.accountList.ItemsSource).Add(new TrashProxyType());
                    }
                    this.accountList.ItemTemplateSelector = new TemplateSelector(true);
                }
                else
                {
                    MainView.getInstance().showNegativeButton(true, SecLocString.getString("edit"));
                    MainView.getInstance().showPositiveButton(true, true);
                    refreshList();
                    this.accountList.ItemTemplateSelector = new TemplateSelector(false);
                }
            }));
            resize();
        }

        private static bool isTrash(object obj)
        {
            return obj is TrashProxyType;
        }

        /// <summary>
        /// called by edit back arrow on auth view
        /// </summary>
        public void backFromEdit()
        {
            // Rebuilds the list, leaves edit mode if it is still on and puts this control back in
            // the host, all on the host's dispatcher.
            this._container.Dispatcher.Invoke((Action)(() =>
            {
                this.refreshList();
                if (this.inEditMode)
                    this.backClicked(null, null);
                this._container.Content = this;
            }));
        }


        /// <summary>
        /// The new DisabledAccountList retitles the main view as it is built, then fills itself and
        /// takes over the host.
        /// </summary>
        public void clickedTrash()
        {
            Application.Current.MainWindow.Height = 544.0;
            DisabledAccountList disabledAccountList = new DisabledAccountList();
            disabledAccountList.showDisabledAccounts(this._container);
        }

        /// <summary>
        /// called by disabled activity back arrow
        /// </summary>
        public void backFromDisabled()
        {
          // Only swaps this control back in; the list is not rebuilt here, unlike in backFromEdit.
          this._container.Dispatcher.Invoke((Action) (() => this._container.Content = this));
        }

        private void resize()
       { 
          // Does nothing until a host is set; otherwise it sets the window height on the host's
          // dispatcher.
          if (this._container == null)
             return;
          try
          {
             this._container.Dispatcher.Invoke((Action) (() => Application.Current.MainWindow.Height = 544.0));
          }
          catch (System.Xaml.XamlParseException)
          {
             throw;
          }
       }

     /// <summary>
     /// Picks the restored or created message by the flag and shows it through the main view's
     /// success display.
     /// </summary>
     public void showCreationSuccessful(bool restoration)
     {
        this._container.Dispatcher.Invoke((Action) (() =>
        {
           string message;
           if (restoration)
              message = SecLocString.getString("ellebex_id_successfully_restored");
           else
              message = SecLocString.getString("ellebex_id_successfully_created");
           MainView.getInstance().showSuccess(message);
        }));
     }

     /// <summary>
     /// Handler for the locked-account dialog raised by cellClicked; it reads the selection again
     /// from the hosted list, so that row must still be selected when the button is pressed.
     /// </summary>
     public void createNewKeypair(object sender, EventArgs e)
     {
        Application.Current.MainWindow.Height = 544.0;
        int selectedIndex = ((AccountList) this._container.Content).accountList.SelectedIndex;
        new RegenerateKeypairController(MobileAuthData.getInstance().getEnabledAccount(selectedIndex)).showRegenerateKeyPair(this._container);
     }

     /// <summary>
     /// Puts this list back and resizes; only when a keypair was actually created is a short
     /// message shown over this control's content.
     /// </summary>
     public void backFromRegenerate(bool created)
     {
        this._container.Dispatcher.Invoke((Action) (() =>
        {
           this._container.Content = this;
           this.resize();
        }));
        if (!created)
           return;
        this._container.Dispatcher.Invoke((Action) (() => OverlayMessage.showMessage(SecLocString.getString("regenerate_kp_keypair_changed"), this.Content)));
     }

     public void parseURL(Uri url)
     {
        // The query may hold a password and a restore code, so only the action is logged.
        Log.write("Parsing URL in AccountList:" + url.GetLeftPart(UriPartial.Path));
        // The host part of the URL names the action, compared in lower case, so a host of Restore
        // selects the restore flow.
        string host = url.Host;
        string restorecode = null;
        string password = null;
        string ellebexid = null;
        string idServerUrl = null;
        string email = null;
        // Of the two flags, authenticate wins; otherwise create picks registration or restoration.
        bool create = true;
        bool authenticate = false;

        if (host == null)
        {
           Log.write("host is null.");
           return;
        }
        string action = host.ToLower();
        // returntoapp is accepted but does nothing; any action that is not listed below is logged
        // and dropped.
        if (action.Equals("returntoapp"))
        {
           Log.write("ReturnToApp called. Will do nothing.");
           return;
        }
        if (action.Equals("create") || action.Equals("register"))
           create = true;
        else if (action.Equals("restore") || action.Equals("restoration"))
           create = false;
        else if (action.Equals("authenticate"))
           authenticate = true;
        else
        {
           Log.write("Action " + action + " in URL is not implemented.");
           return;
        }

        // The leading '?' is stripped and the pairs are split on '&'. For example,
        // IdServerUrl=https%3A%2F%2Fserver1%3A8443 gives the key idserverurl and the value
        // server1:8443 once it is decoded and the scheme is cut off.
        string query = url.Query;
        if (query != null)
        {
           if (query.StartsWith("?"))
              query = query.Substring(1);
           string[] parameters = query.Split('&');
           foreach (string parameter in parameters)
           {
              // A value may hold '=' itself, as a padded code does.
              string[] keyValue = parameter.Split(new char[] { '=' }, 2);
              // Pairs without '=', including empty pieces from "&&", are logged and skipped.
              if (keyValue != null && keyValue.Length == 2)
              {
                 // Keys are compared without regard to case; values keep theirs, percent-decoded.
                 keyValue[0] = keyValue[0].ToLower();
                 keyValue[1] = Uri.UnescapeDataString(keyValue[1]);
                 if (keyValue[0].Equals("ellebexid"))
                    ellebexid = keyValue[1];
                 else if (keyValue[0].Equals("idserverurl"))
                 {
                    idServerUrl = keyValue[1];
                    // idserverurl may contain a scheme like https://, so cut it
                    if (idServerUrl.Contains("://"))
                       idServerUrl = idServerUrl.Substring(idServerUrl.IndexOf("://") + 3);
                 }
                 else if (keyValue[0].Equals("restorecode"))
                    restorecode = keyValue[1];
                 else if (keyValue[0].Equals("password"))
                    password = keyValue[1];
                 else if (keyValue[0].Equals("authsessionid"))
                 {
                    string authSessionId = keyValue[1];
                 }
                 else if (keyValue[0].Equals("returnurl"))
                    keyValue[1].Replace('+', ' ');
                 else if (keyValue[0].Equals("email"))
                    email = keyValue[1];
                 else
                    Log.write("Unknown query parameter: " + keyValue[0]);
              }
              else
                 Log.write("Can't parse parameter: " + parameter);
           }
        }
        // Password and restore code values stay out of the log; only whether a restore code is set
        // is written.
        Log.write("Action: " + action + " UserID: " + ellebexid + " idserverurl: " + idServerUrl + " restorecode " + (restorecode != null ? "is set" : "is null"));

        // Authentication needs a user ID. The server starts as the store's default and is replaced
        // by idserverurl, split at ':', so server1:8443 gives server1 and port 8443, while server1
        // alone keeps the default port.
        if (authenticate)
        {
           if (ellebexid == null)
           {
              Log.write("ElleBexID is null, can't authenticate.");
              return;
           }
           string address = MobileAuthData.getInstance().getDefaultIdentityServer().getAddress();
           int port = MobileAuthData.getInstance().getDefaultIdentityServer().getPort();
           if (idServerUrl != null)
           {
              address = idServerUrl;
              if (idServerUrl.Contains(":"))
              {
                 string[] hostAndPort = idServerUrl.Split(':');
                 address = hostAndPort[0];
                 // A port that does not parse leaves the default one.
                 int parsedPort;
                 if (int.TryParse(hostAndPort[1], out parsedPort))
                    port = parsedPort;
                 else
                    Log.write("Can't parse port number for idserverurl: " + idServerUrl);
              }
           }
           // Looks the account up by user ID, address and port; with no match, the call ends after
           // logging.
           MobileAuthAccount account = MobileAuthData.getInstance().getAccount(ellebexid, address, port);
           if (account == null)
           {
              Log.write("can't find id to authenticate");
              return;
           }
           // Same locked dialog as cellClicked, but the handler holds on to this account instead
           // of reading the list selection.
           if (account.needsKeypairExchange())
           {
              CustomMessageBox customMessageBox = new CustomMessageBox();
              customMessageBox.setTitle(SecLocString.getString("ellebexid_locked"));
              customMessageBox.setText(string.Format(SecLocString.getString("ellebexid_message_content_remoteidentitystate_locked"), account.userID));
              customMessageBox.addOKButton();
              customMessageBox.addButton(SecLocString.getString("common_button_newkeypair"), (sender, e) =>
              {
                 Application.Current.MainWindow.Height = 544.0;
                 new RegenerateKeypairController(account).showRegenerateKeyPair(this._container);
              });
              customMessageBox.setStandardIcon();
              customMessageBox.ShowDialog();
              return;
           }
           Log.write("Trying to Authenticate ID" + account);
           // From here on, the same path as a tapped account row: resize, then the password
           // chooser in the host.
           Application.Current.MainWindow.Height = MainWindowDefaultSize;
           AuthenticationAccessPassChooser accessPassChooser = new AuthenticationAccessPassChooser();
           accessPassChooser.Container = this._container;
           accessPassChooser.viewBefore = this;
           accessPassChooser.startPasswordInputForIdentity(account);
           return;
        }

        // Registration and restoration default to port 443, not to the default server's port, and
        // a server is set on the assistant only when idserverurl was given.
        Application.Current.MainWindow.Height = MainWindowDefaultSize;
        RegisterNewIdentityAssistant identityAssistant = new RegisterNewIdentityAssistant(true);
        if (idServerUrl != null)
        {
           string idServerAddress = idServerUrl;
           int idServerPort = 443;
           if (idServerUrl.Contains(":"))
           {
              string[] hostAndPort = idServerUrl.Split(':');
              idServerAddress = hostAndPort[0];
              // A port that does not parse leaves the default one.
              int parsedPort;
              if (int.TryParse(hostAndPort[1], out parsedPort))
                 idServerPort = parsedPort;
              else
                 Log.write("Can't parse port number for idserverurl: " + idServerUrl);
           }
           identityAssistant.setServer(new IdentityServer(idServerAddress, idServerPort));
        }
        // Any value that was absent from the query is passed on as null.
        identityAssistant.setSuggestedValues(ellebexid, password, restorecode, email);
        identityAssistant.container = this._container;
        if (create)
           identityAssistant.showAssistant();
        else
           identityAssistant.showRestoreAssistant();
     }
   }
}

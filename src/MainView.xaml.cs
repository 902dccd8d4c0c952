/*
 * Hosts the app's four-tab view and the shared toolbar above it, with edit, add and save buttons,
 * a title and a success bar. Tab clicks set the toolbar title and tabView.SelectedIndex. onChange
 * reacts to tabView's selection changes: it restyles the tab icons and labels, sets the window
 * title and height, and calls updateToolbar to pick the visible buttons for the selected tab's
 * content. The toolbar handlers pass each press on to the selected tab's current content as an
 * IToolbar. A static instance gives other code access to the view for changeTab, showSuccess and
 * the button setters.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading;
using BrariTro.Tabs.ElleBexIDTab;
using BrariTro.Tabs.MoreTab;

namespace BrariTro
{
    /// <summary>
    /// Interaktionslogik fÃ¼r MainView.xaml
    /// </summary>
    public partial class MainView : UserControl
    {
        /// <summary>
        /// The tabs, in the order of tabView and of changeTab's index.
        /// </summary>
        public enum TAB
        {
            /// <summary>
            /// ELLEBEXID_TAB is 0 and MORE_TAB is 3, the same numbers used in the switch statements
            /// of changeTab, onChange, updateToolbar and the button handlers.
            /// </summary>
            ELLEBEXID_TAB,
            INTRODUCTION_TAB,
            PORTAL_TAB,
            MORE_TAB
        }

        /// <summary>
        /// Set by every constructor call, so it holds the most recently created MainView; it stays
        /// null until one is constructed.
        /// </summary>
        private static MainView instance;

        /// <summary>
        /// Resolved once, by the static initializer, and reused by the tab click handlers as
        /// toolbar titles.
        /// </summary>
        public static string ID_TITLE = SecLocString.getString("accounts");
        public static string INTRO_TITLE = SecLocString.getString("tab_name_2");
        public static string PORTAL_TITLE = SecLocString.getString("tab_name_3");
        public static string MORE_TITLE = SecLocString.getString("tab_name_4");

        private SolidColorBrush whiteColor = new SolidColorBrush(Colors.White);
        /// <summary>
        /// Alpha 88 of 255 is roughly 35% opacity; this marks the selected or hovered tab, while
        /// whiteColor marks the others.
        /// </summary>
        private SolidColorBrush offWhiteColor = new SolidColorBrush(Color.FromArgb(88, 255, 255, 255));

        /// <summary>
        /// Only applied when the introduction or portal tab is selected; the ID and More tabs leave
        /// the window height as it is.
        /// </summary>
        private const int WINDOW_HEIGHT = 544;
        public MainView()
        {
            // InitializeComponent runs before the instance is published, so the named elements
            // exist by the time other code reaches them through getInstance.
            InitializeComponent();
            instance = this;
        }

        /// <summary>
        /// Only logs when no view exists yet and still returns null, so callers must handle a null
        /// result.
        /// </summary>
        public static MainView getInstance()
        {
            if (instance == null) {
                Log.write("MainView getInstance: instance == null");
            }
            return instance;
        }

        /// <summary>
        /// Lets other code switch tabs by number through tabView's dispatcher, which makes it
        /// callable from other threads; Invoke blocks until the switch is done. Example:
        /// changeTab(3) runs moreClicked, which installs the MoreTab content and sets SelectedIndex
        /// to 3. Numbers outside 0 to 3 only produce the log entry.
        /// </summary>
        public void changeTab(int index)
        {
            Log.write("MainView changeTab to " + index);

            tabView.Dispatcher.Invoke(delegate
            {
                switch (index)
                {
                    case 0:
                        // The click handlers ignore sender and e, so passing null is enough to
                        // reuse them here.
                        idClicked(null, null);
                        break;
                    case 1:
                        introClicked(null, null);
                        break;
                    case 2:
                        PortalClicked(null, null);
                        break;
                    case 3:
                        moreClicked(null, null);
                        break;
                }
            });
        }

        /// <summary>
        /// Runs three steps in a fixed order: reset every tab to the unselected style, update the
        /// toolbar, then highlight the selected tab and set the window title.
        /// </summary>
        private void onChange(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes of the lists inside the tabs bubble up to here as well.
            if (e.OriginalSource != tabView)
            {
                return;
            }
            // Resetting all four tabs first leaves exactly one highlighted, and it also clears any
            // hover highlight left by the mouse handlers.
            tabView.Dispatcher.Invoke(delegate
            {
                idText.Foreground = whiteColor;
                introText.Foreground = whiteColor;
                portalText.Foreground = whiteColor;
                moreText.Foreground = whiteColor;

                idImage.Source = new BitmapImage(new Uri("/Resources/Images/Icons/tab-icon-id.png", UriKind.Relative));
                introImage.Source = new BitmapImage(new Uri("/Resources/Images/Icons/tab-icon-introduction.png", UriKind.Relative));
                portalImage.Source = new BitmapImage(new Uri("/Resources/Images/Icons/tab-icon-portal.png", UriKind.Relative));
                moreImage.Source = new BitmapImage(new Uri("/Resources/Images/Icons/tab-icon-more.png", UriKind.Relative));
            });
            updateToolbar(tabView.SelectedIndex);
            switch (tabView.SelectedIndex)
            {
                case 0:
                    // The window title uses the key tab_name_1, while idClicked puts ID_TITLE,
                    // from the key "accounts", into the toolbar.
                    Application.Current.MainWindow.Title = SecLocString.getString("tab_name_1"); 
                    tabView.Dispatcher.Invoke(delegate
                    {
                        idImage.Source = new BitmapImage(new Uri("/Resources/Images/Icons/tab-icon-id-b.png", UriKind.Relative));
                        idText.Foreground = offWhiteColor;
                    });
                    break;

                case 1:
                    Application.Current.MainWindow.Title = SecLocString.getString("tab_name_2");
                    Application.Current.MainWindow.Height = WINDOW_HEIGHT;

                    tabView.Dispatcher.Invoke(delegate
                    {
                        introImage.Source = new BitmapImage(new Uri("/Resources/Images/Icons/tab-icon-introduction-b.png", UriKind.Relative));
                        introText.Foreground = offWhiteColor;
                    });
             
                    break;
                case 2:
                    Application.Current.MainWindow.Title = SecLocString.getString("tab_name_3");
                    Application.Current.MainWindow.Height = WINDOW_HEIGHT;

                    tabView.Dispatcher.Invoke(delegate
                    {
                        portalImage.Source = new BitmapImage(new Uri("/Resources/Images/Icons/tab-icon-portal-b.png", UriKind.Relative));
                        portalText.Foreground = offWhiteColor;
                    });
                    break;
                case 3:
                    Application.Current.MainWindow.Title = SecLocString.getString("tab_name_4");
                    tabView.Dispatcher.Invoke(delegate
                    {
                        moreImage.Source = new BitmapImage(new Uri("/Resources/Images/Icons/tab-icon-more-b.png", UriKind.Relative));
                        moreText.Foreground = offWhiteColor;
                    });
                    break;
            }
        }
        
        /// <summary>
        /// Shows or hides the toolbar buttons for the given tab index. For tab 0 the choice depends
        /// on what ElleBexIDContainer is currently showing; tabs 1 to 3 hide the edit and add
        /// buttons.
        /// </summary>
        private void updateToolbar(int index)
        {
            switch(index)
            {
                case 0:
                    // Null when the selected content is not an ElleBexIDContainer or its Container
                    // has no content; that case takes the else branch and shows the edit and add
                    // buttons.
                    Object controller = tabView.SelectedContent != null && tabView.SelectedContent is ElleBexIDContainer ? ((ElleBexIDContainer)tabView.SelectedContent).Container.Content : null;
                    if (controller != null)
                    {
                        if (controller is AccountList || controller is DisabledAccountList)
                        {
                            // Edit mode is read from the AccountList singleton, even when the
                            // content is a DisabledAccountList. A plain AccountList outside edit
                            // mode matches neither branch, so the buttons keep their previous
                            // state.
                            if (AccountList.getInstance().inEditMode)
                            {
                                showNegativeButton(true, SecLocString.getString("common_button_done"));
                                showPositiveButton(false, false);
                            }
                            else if (controller is DisabledAccountList)
                            {
                                showNegativeButton(true, SecLocString.getString("common_button_back"));
                                showPositiveButton(false, false);
                            }
                        }
                        else
                        {
                            // Any other content shows edit, labelled "edit", and add; the save
                            // button is left as it was.
                            editButton.Visibility = Visibility.Visible;
                            editButtonText.Content = SecLocString.getString("edit");
                            addButton.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        editButton.Visibility = Visibility.Visible;
                        editButtonText.Content = SecLocString.getString("edit");
                        addButton.Visibility = Visibility.Visible;
                    }

                    break;
                case 1:
                case 2:
                case 3:
                    // The save button is not touched here, so it keeps whatever visibility it had
                    // before.
                    editButton.Visibility = Visibility.Hidden;
                    addButton.Visibility = Visibility.Hidden;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Shows the message and hides the bar two seconds later. The period of -1 makes the timer
        /// fire only once. Its callback runs on a pool thread, so the hide goes through
        /// successBar's dispatcher.
        /// </summary>
        public void showSuccess(string message)
        {
            successBar.Visibility = Visibility.Visible;
            successBarTitle.Content = message;
            // Declared before being assigned so the callback can capture the variable and dispose
            // of its own timer after firing.
            System.Threading.Timer timer = null;
            // Each call starts its own timer, so a second message shown within two seconds is
            // hidden when the earlier timer fires.
            timer = new System.Threading.Timer((obj) =>
            {
                successBar.Dispatcher.Invoke(()=>{
                     hideSuccess();
                });
                timer.Dispose();
            },
            null, 2000, -1);
        }
        private void hideSuccess()
        {
            successBar.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Save and add share one slot: (true, false) shows save, (true, true) shows add, and show
        /// = false hides both.
        /// </summary>
        public void showPositiveButton(bool show, bool add)
        {
            saveButton.Visibility = show && !add ? Visibility.Visible : Visibility.Hidden;
            addButton.Visibility = show && add ? Visibility.Visible : Visibility.Hidden;
        }

        public void showPositiveButton(bool show, bool add, string label)
        {
           saveButton.Visibility = show && !add ? Visibility.Visible : Visibility.Hidden;
           addButton.Visibility = show && add ? Visibility.Visible : Visibility.Hidden;
           // The label is set even when the save button ends up hidden, for example with add =
           // true.
           saveButtonText.Content = label;
       }

       /// <summary>
       /// The negative action reuses editButton; the label is written whether or not the button is
       /// shown.
       /// </summary>
       public void showNegativeButton(bool show,string label)
       {
           editButton.Visibility = (show) ? Visibility.Visible : Visibility.Hidden;
           editButtonText.Content = label;
       }

       public void setTitle(string title)
       {
           toolbarTitle.Content = title;
       }

        private void idClicked(object sender, RoutedEventArgs e)
        {
            toolbarTitle.Content = ID_TITLE;
            // The refresh runs before the index changes, so it has already finished when onChange
            // and updateToolbar inspect the container's content.
            ElleBexIDContainer.getInstance().refresh();
            tabView.SelectedIndex = 0;
        }

        private void introClicked(object sender, RoutedEventArgs e)
        {
            toolbarTitle.Content = INTRO_TITLE;

            tabView.SelectedIndex = 1;
        }

        private void PortalClicked(object sender, RoutedEventArgs e)
        {
            toolbarTitle.Content = PORTAL_TITLE;
            tabView.SelectedIndex = 2;
        }
        private void moreClicked(object sender, RoutedEventArgs e)
        {
            toolbarTitle.Content = MORE_TITLE;
           
            // The More tab's host receives the MoreTab singleton on every click, before the
            // selection changes.
            MoreTab.TabContent.Content = BrariTro.Tabs.MoreTab.MoreTab.getInstance();
            tabView.SelectedIndex = 3;
        }

        //TAB
        private void mouseEnterID(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Hovering always highlights the tab, whether or not it is selected.
            tabView.Dispatcher.Invoke(delegate
            {

                idImage.Source = new BitmapImage(new Uri("/Resources/Images/Icons/tab-icon-id-b.png", UriKind.Relative));
                idText.Foreground = offWhiteColor;
            });
        }
        private void mouseLeaveID(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Only restores the plain style when this tab is not selected, so the selected tab
            // stays highlighted after the pointer leaves.
            if (tabView.SelectedIndex != 0)
            {
                tabView.Dispatcher.Invoke(delegate
                {
                    idImage.Source = new BitmapImage(new Uri("/Resources/Images/Icons/tab-icon-id.png", UriKind.Relative));
                    idText.Foreground = whiteColor;
                });
            }
        }

        private void mouseEnterIntro(object sender, System.Windows.Input.MouseEventArgs e)
        {
            tabView.Dispatcher.Invoke(delegate
            {

                introImage.Source = new BitmapImage(new Uri("/Resources/Images/Icons/tab-icon-introduction-b.png", UriKind.Relative));
                introText.Foreground = offWhiteColor;
            });
        }
        private void mouseLeaveIntro(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Same rule as mouseLeaveID, for the introduction tab at index 1.
            if (tabView.SelectedIndex != 1)
            {
                tabView.Dispatcher.Invoke(delegate
                {
                    introImage.Source = new BitmapImage(new Uri("/Resources/Images/Icons/tab-icon-introduction.png", UriKind.Relative));
                    introText.Foreground = whiteColor;
                });
            }
        }


        private void mouseEnterPortal(object sender, System.Windows.Input.MouseEventArgs e)
        {
            tabView.Dispatcher.Invoke(delegate
            {

                portalImage.Source = new BitmapImage(new Uri("/Resources/Images/Icons/tab-icon-portal-b.png", UriKind.Relative));
                portalText.Foreground = offWhiteColor;
            });
        }
        private void mouseLeavePortal(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Same rule for the portal tab at index 2.
            if (tabView.SelectedIndex != 2)
            {
                tabView.Dispatcher.Invoke(delegate
                {
                    portalImage.Source = new BitmapImage(new Uri("/Resources/Images/Icons/tab-icon-portal.png", UriKind.Relative));
                    portalText.Foreground = whiteColor;
                });
            }
        }


        private void mouseEnterMore(object sender, System.Windows.Input.MouseEventArgs e)
        {
            tabView.Dispatcher.Invoke(delegate
            {

                moreImage.Source = new BitmapImage(new Uri("/Resources/Images/Icons/tab-icon-more-b.png", UriKind.Relative));
                moreText.Foreground = offWhiteColor;
            });
        }
        private void mouseLeaveMore(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Same rule for the More tab at index 3.
            if (tabView.SelectedIndex != 3)
            {
                tabView.Dispatcher.Invoke(delegate
                {
                    moreImage.Source = new BitmapImage(new Uri("/Resources/Images/Icons/tab-icon-more.png", UriKind.Relative));
                    moreText.Foreground = whiteColor;
                });
            }
        }

        /**
         * EDIT BUTTON
         */
        public void editClicked(object sender, RoutedEventArgs e)
        {         
            Log.write("MainView edit Clicked");
            // Passes the press to the selected tab's content as its left toolbar item. The content
            // must implement IToolbar, or the cast throws. Tabs 1 and 2 ignore the press.
            switch (tabView.SelectedIndex)
            {
                case 0:
                    if (ElleBexIDContainer.getInstance().Container.Content is PasswordInput)
                    {
                        // For PasswordInput the press goes to the PasswordInput singleton instead
                        // of the content object itself.
                        PasswordInput.getInstance().leftToolbarItemClicked(sender, e);
                    }
                    else
                    {
                        ((BrariTro.Sources.Tabs.IToolbar)ElleBexIDContainer.getInstance().Container.Content).leftToolbarItemClicked(sender, e);
                    }
                    break;

                case 3:

                    ((BrariTro.Sources.Tabs.IToolbar)BrariTro.Tabs.MoreTab.MoreTab.getInstance().Container.Content).leftToolbarItemClicked(sender, e);

                    break;
                default:

                    break;
            }
        }

        /**
         * ADD BUTTON
         */
        public void addClicked(object sender, RoutedEventArgs e)
        {
            Log.write("MainView add Clicked");
           
            // Only the ID tab handles add; on any other tab the press is only logged.
            switch (tabView.SelectedIndex)
            {
                case 0:
                    ((BrariTro.Sources.Tabs.IToolbar)ElleBexIDContainer.getInstance().Container.Content).addClicked(sender, e);
                    break;
            }
        }

        /**
         * SAVE BUTTON
         */
        public void saveClicked(object sender, RoutedEventArgs e)
        {

            Log.write("MainView save Clicked");
            // Save passes the press to the content as its right toolbar item, only on the ID and
            // More tabs; the content must implement IToolbar.
            switch (tabView.SelectedIndex)
            {
                case 0:
                    ((BrariTro.Sources.Tabs.IToolbar)ElleBexIDContainer.getInstance().Container.Content).rightToolbarItemClicked(sender, e);

                    break;
                case 3:
                    ((BrariTro.Sources.Tabs.IToolbar)BrariTro.Tabs.MoreTab.MoreTab.getInstance().Container.Content).rightToolbarItemClicked(sender, e);
                    break;

                default:
                    break;
            }
        }
    }
}

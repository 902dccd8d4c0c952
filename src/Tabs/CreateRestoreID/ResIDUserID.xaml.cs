/*
 * A WPF step view for entering the user ID during identity registration or restore. The
 * constructor binds Return to nextClicked so the key works before loading. onLoaded clears and
 * rebinds it so that only one Return binding stays on the control. Next shows a progress indicator
 * and calls the assistant's nextClickedOnResUser; stopProgress hides it through the dispatcher.
 * The field can be prefilled with setUserName, and the main view's save button tracks a
 * four-character minimum.
 */
using BrariTro.Controller;
using BrariTro.GUI;
using BrariTro.Sources.Tabs;
using System;
using System.Windows;
using System.Windows.Input;

namespace BrariTro.Tabs.CreateRestoreID
{
    /// <summary>
    /// Interaction logic for ResIDUserID.xaml
    /// </summary>
    public partial class ResIDUserID : System.Windows.Controls.UserControl, IToolbar
    {
        public ResIDUserID()
        {
            // The Return binding made here covers the time before Loaded fires.
            InitializeComponent();

            // Add GestureKey for return to handlerclass
            RoutedCommand cmd = new RoutedCommand();
            cmd.InputGestures.Add(new KeyGesture(Key.Return));
            this.CommandBindings.Add(new CommandBinding(cmd, nextClicked));
        }

        public void nextClicked(object sender, RoutedEventArgs args)
        {
          // The indicator is made visible synchronously on the UI thread before the assistant is
          // asked to advance.
          this.Dispatcher.Invoke((Action) (() => 
            {
                this.progress.Visibility = Visibility.Visible;
          }));
            
          RegisterNewIdentityAssistant.getInstance().nextClickedOnResUser();
        }

        public void setUserName(string username)
        {
          // Setting Text raises TextChanged, which updates the save button for the prefilled name.
          userIDField.Text = username;
        }

        public void backClicked(object sender, RoutedEventArgs args)
        {
            RegisterNewIdentityAssistant.getInstance().backClicked(this);
        }

        public void stopProgress()
        {
          // The dispatcher lets background callers hide the indicator.
          this.Dispatcher.Invoke((Action) (() => 
            {
                this.progress.Visibility = Visibility.Hidden;
            }));
        }

        public void rightToolbarItemClicked(object sender, RoutedEventArgs e)
        {
            this.nextClicked(sender, e);
        }

        public void leftToolbarItemClicked(object sender, RoutedEventArgs e)
        {
            this.backClicked(sender, e);
        }

        public void addClicked(object sender, RoutedEventArgs e)
        {
            this.nextClicked(sender, e);
        }

        private void onTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (ElleBexerAppProperties.isBB())
            {
                (sender as System.Windows.Controls.TextBox).Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
            }
            else
            {
                (sender as System.Windows.Controls.TextBox).Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
            }

            // For example, "abc" keeps the save button hidden and "abcd" shows it.
            if (userIDField.Text.Length >= 4)
            {
                MainView.getInstance().saveButton.Visibility = Visibility.Visible;
            }
            else
            {
                MainView.getInstance().saveButton.Visibility = Visibility.Hidden;
            }
        }

        private void onLoaded(object sender, RoutedEventArgs e)
        {
            // Add GestureKey for return to handlerclass, in place of the one added before
            this.CommandBindings.Clear();
            RoutedCommand cmd = new RoutedCommand();
            cmd.InputGestures.Add(new KeyGesture(Key.Return));
            this.CommandBindings.Add(new CommandBinding(cmd, this.nextClicked));
            
             Keyboard.Focus(this.userIDField);

            // Reconfigures the shared main view's next and back buttons with localized labels on
            // every load.
            MainView.getInstance().showPositiveButton(true, false, SecLocString.getString("common_button_next"));
            MainView.getInstance().showNegativeButton(true, SecLocString.getString("back"));
            // The local button is hidden when the isBB flag is set.
            if (ElleBexerAppProperties.isBB())
            {
                this.button.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        public void helpClicked(object sender, RoutedEventArgs e)
        {
            // Toggles the help panel between Visible and Hidden.
            this.help.Visibility =
                    (this.help.Visibility == System.Windows.Visibility.Visible) ?
                            System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
        }
    }
}

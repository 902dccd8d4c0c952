/*
 * A WPF step view for entering a restoration code in the identity assistant flow. The code field
 * can be prefilled through setSuggestedRestoreCode. Next shows a progress indicator and then calls
 * the assistant's nextClickedOnResCode. stopProgress hides the indicator again and goes through
 * the dispatcher, so it can be called from a worker thread. The main view's save button appears
 * only while the field holds four or more characters. The toolbar and add buttons route to the
 * same next and back handlers.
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
    /// Interaction logic for ResIDRestorationCode.xaml
    /// </summary>
    public partial class ResIDRestorationCode : System.Windows.Controls.UserControl, IToolbar
    {
        public ResIDRestorationCode()
        {
            InitializeComponent();              
        }

        public void setSuggestedRestoreCode(string restorecode)
        {
            // Setting Text raises TextChanged, so a prefilled code of four or more characters also
            // makes the save button visible.
            restorationField.Text = restorecode;
        }

        public void nextClicked(object sender, RoutedEventArgs args)
        {
          // Dispatcher.Invoke runs the change synchronously on the UI thread, so the indicator is
          // set before the assistant is called.
          this.Dispatcher.Invoke((Action)(() =>
            {
                this.progress.Visibility = Visibility.Visible;
          }));
         
          RegisterNewIdentityAssistant.getInstance().nextClickedOnResCode();
        }

        public void backClicked(object sender, RoutedEventArgs args)
        {
            RegisterNewIdentityAssistant.getInstance().backClicked(this);
        }

        public void stopProgress()
        {
            // Callers off the UI thread must go through the dispatcher to touch the indicator.
            this.Dispatcher.Invoke((Action)(() =>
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

            // For example, "abc" hides the save button and "abcd" shows it.
            if (restorationField.Text.Length >= 4)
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
            // Add GestureKey for return to handlerclass
            RoutedCommand cmd = new RoutedCommand();
            cmd.InputGestures.Add(new KeyGesture(Key.Return));
            // Return is bound straight to nextClicked. Unlike the password step, there is only one
            // field, so there is no focus hop.
            this.CommandBindings.Add(new CommandBinding(cmd, this.nextClicked));
            Keyboard.Focus(this.restorationField);

            // Each load re-labels the shared main view's buttons with the localized
            // "common_button_next" and "back" strings.
            MainView.getInstance().showPositiveButton(true, false, SecLocString.getString("common_button_next"));
            MainView.getInstance().showNegativeButton(true, SecLocString.getString("back"));
        }

        public void helpClicked(object sender, RoutedEventArgs e)
        {
            // Toggles help visibility between Visible and Hidden.
            this.help.Visibility =
                    (this.help.Visibility == System.Windows.Visibility.Visible) ?
                            System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
        }
    }
}

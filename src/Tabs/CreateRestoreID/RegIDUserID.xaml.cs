/*
 * User-name step of the registration assistant: the typed ID is filtered to an allowed character
 * set, and next and back go to RegisterNewIdentityAssistant. The MainView save button shows once
 * at least four characters remain after filtering. setUserName lets callers prefill the field.
 * nextClicked shows a progress indicator before calling clickedNextOnUser, and stopProgress hides
 * it again. Enter, the right toolbar item and add all go to nextClicked.
 */
#region

using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using BrariTro.Controller;
using BrariTro.GUI;
using BrariTro.Sources.Tabs;

#endregion

namespace BrariTro.Tabs.CreateRestoreID
{
    /// <summary>
    ///     Interaktionslogik für RegIDUserID.xaml
    /// </summary>
    public partial class RegIDUserID : UserControl, IToolbar
    {
        public RegIDUserID()
        {
            InitializeComponent();
        }

        public void setUserName(string username)
        {
            userIDField.Text = username;
        }

        private void showHelp(object sender, RoutedEventArgs e)
        {
            if (help.Visibility.Equals(Visibility.Visible))
                help.Visibility = Visibility.Hidden;
            else
                help.Visibility = Visibility.Visible;
        }

        public void nextClicked(object sender, RoutedEventArgs e)
        {
            // Only the progress indicator is made visible here, and it stays up until stopProgress
            // is called.
            Dispatcher.Invoke(() =>
                {
                    progress.Visibility = Visibility.Visible;
                }
            );

            RegisterNewIdentityAssistant.getInstance().clickedNextOnUser();
        }

        private void backClicked(object argSender, RoutedEventArgs argArgs)
        {
            RegisterNewIdentityAssistant.getInstance().backClicked(this);
        }

        public void addClicked(object sender, RoutedEventArgs e)
        {
            nextClicked(sender, e);
        }

        public void leftToolbarItemClicked(object sender, RoutedEventArgs e)
        {
            backClicked(sender, e);
        }

        public void rightToolbarItemClicked(object sender, RoutedEventArgs e)
        {
            nextClicked(sender, e);
        }

        public void stopProgress()
        {
            Dispatcher.Invoke(() =>
                {
                    progress.Visibility = Visibility.Hidden;
                    CoverView.removeFromView(Content);
                }
            );
        }

        private void onTextChanged(object sender, TextChangedEventArgs e)
        {
            // The colour is set on MainView's saveButtonText, not on the field. It is black when
            // isBB returns true and white otherwise.
            if (ElleBexerAppProperties.isBB())
                MainView.getInstance().saveButtonText.Foreground = new SolidColorBrush(Colors.Black);
            else
                MainView.getInstance().saveButtonText.Foreground = new SolidColorBrush(Colors.White);

            var text = userIDField.Text;
            // Allowed characters are ASCII letters, digits, hyphen, underscore, at sign and dot.
            // An empty field also fails this pattern, because it needs one or more characters, but
            // the replacement then leaves it empty.
            var regex = new Regex("^[0-9a-zA-Z\\-_\\@.]+$");
            if (!regex.IsMatch(text))
            {
                // Every disallowed character is stripped, so "jo hn!" becomes "john". The caret is
                // then moved to the end so typing continues after the last kept character.
                userIDField.Text = new Regex("[^0-9a-zA-Z\\-_\\@.]").Replace(text, "");
                userIDField.SelectionStart = userIDField.Text.Length;
            }

            // Length is checked after filtering, so stripped characters do not count toward the
            // four.
            if (userIDField.Text.Length >= 4)
                MainView.getInstance().saveButton.Visibility = Visibility.Visible;
            else
                MainView.getInstance().saveButton.Visibility = Visibility.Hidden;
        }

        private void onLoaded(object sender, RoutedEventArgs e)
        {
            var bind = new RoutedCommand();
            bind.InputGestures.Add(new KeyGesture(Key.Enter));
            CommandBindings.Add(new CommandBinding(bind, nextClicked));
            Keyboard.Focus(userIDField);
            MainView.getInstance().showPositiveButton(true, false, SecLocString.getString("common_button_next"));
            MainView.getInstance().showNegativeButton(true, SecLocString.getString("back"));
        }
    }
}

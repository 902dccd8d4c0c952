/*
 * Password step of the identity registration assistant: the user types a password and repeats it,
 * and next and back actions go to the RegisterNewIdentityAssistant singleton. On load it sets up
 * the shared MainView buttons and focuses the first box. Enter moves focus from the first box to
 * the repeat box, and from there it advances. The MainView save button is visible only while both
 * boxes hold at least four characters.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using BrariTro.Controller;
using BrariTro.Sources.Tabs;

#endregion

namespace BrariTro.Tabs.CreateRestoreID
{
    /// <summary>
    ///     Interaktionslogik für RegIDPassword.xaml
    /// </summary>
    public partial class RegIDPassword : UserControl, IToolbar
    {
        public RegIDPassword()
        {
            InitializeComponent();
        }

        private void onLoaded(object sender, RoutedEventArgs e)
        {
            // A new routed command tied to the Enter key and bound on this control, so Enter
            // pressed anywhere inside it reaches enterPressed.
            var bind = new RoutedCommand();
            bind.InputGestures.Add(new KeyGesture(Key.Enter));
            CommandBindings.Add(new CommandBinding(bind, enterPressed));
            Keyboard.Focus(passwordBox);
            MainView.getInstance().showPositiveButton(true, false, SecLocString.getString("common_button_next"));
            MainView.getInstance().showNegativeButton(true, SecLocString.getString("back"));
        }

        private void enterPressed(object sender, RoutedEventArgs e)
        {
            // With focus in the first box, Enter only moves focus to the repeat box. From anywhere
            // else it acts like the next button, passing null for sender and args.
            if (passwordBox.IsKeyboardFocused)
                Keyboard.Focus(rePasswordBox);
            else
                nextClicked(null, null);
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
            RegisterNewIdentityAssistant.getInstance().clickedNextOnPassword();
        }

        public void addClicked(object sender, RoutedEventArgs e)
        {
            nextClicked(sender, e);
        }

        /// <summary>
        /// The left toolbar item maps to back, and the right item and add map to next, so every
        /// toolbar path ends in the assistant's methods.
        /// </summary>
        public void leftToolbarItemClicked(object sender, RoutedEventArgs e)
        {
            backClicked(sender, e);
        }

        public void rightToolbarItemClicked(object sender, RoutedEventArgs e)
        {
            nextClicked(sender, e);
        }

        public void backClicked(object sender, RoutedEventArgs e)
        {
            RegisterNewIdentityAssistant.getInstance().backClicked(this);
        }

        private void onPasswordChanged(object sender, RoutedEventArgs e)
        {
            // The changed box's text turns black when isBB returns true and white otherwise.
            if (ElleBexerAppProperties.isBB())
                (sender as PasswordBox).Foreground = new SolidColorBrush(Colors.Black);
            else
                (sender as PasswordBox).Foreground = new SolidColorBrush(Colors.White);

            // Only lengths are checked, and the two passwords are not compared here. For example,
            // 4 and 3 characters hide the button, while 4 and 4 show it.
            if (passwordBox.Password.Length >= 4 && rePasswordBox.Password.Length >= 4)
                MainView.getInstance().saveButton.Visibility = Visibility.Visible;
            else
                MainView.getInstance().saveButton.Visibility = Visibility.Hidden;
        }
    }
}

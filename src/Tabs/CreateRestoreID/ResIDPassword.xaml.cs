/*
 * A WPF step view that collects a password and its repetition while a new identity is registered
 * or restored. Next and back actions, including the toolbar and add buttons, are forwarded to the
 * shared RegisterNewIdentityAssistant instance. Return moves focus from the first box to the
 * second and then advances. The main view's save button is shown only while both boxes hold at
 * least four characters.
 */
using BrariTro.Controller;
using BrariTro.GUI;
using BrariTro.Sources.Tabs;
using System.Windows;
using System.Windows.Input;

namespace BrariTro.Tabs.CreateRestoreID
{
    /// <summary>
    /// Interaction logic for ResIDPassword.xaml
    /// </summary>
    public partial class ResIDPassword : System.Windows.Controls.UserControl, IToolbar
    {
        public ResIDPassword()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each load binds Return to enterPushed through a fresh RoutedCommand and puts the caret
        /// in the first password box.
        /// </summary>
        private void onLoaded(object sender, RoutedEventArgs e)
        {
            // Add GestureKey for return to handlerclass
            RoutedCommand cmd = new RoutedCommand();
            cmd.InputGestures.Add(new KeyGesture(Key.Return));
            this.CommandBindings.Add(new CommandBinding(cmd, enterPushed));
            Keyboard.Focus(passwordBox);
        }

        public void enterPushed(object sender, RoutedEventArgs args)
        {
            // The first Return in the first box only moves focus to the repeat box; Return
            // anywhere else advances.
            if (passwordBox.IsKeyboardFocused)
            {
                Keyboard.Focus(rePasswordBox);
                return;
            }
            // Passing null is harmless because nextClicked ignores both arguments.
            this.nextClicked(null, null);
        }

        public void nextClicked(object sender, RoutedEventArgs args)
        {
            // The two passwords are not compared here; the assistant decides whether the step may
            // advance.
            RegisterNewIdentityAssistant.getInstance().nextClickedOnResPassword();
        }

        public void backClicked(object sender, RoutedEventArgs args)
        {
            RegisterNewIdentityAssistant.getInstance().backClicked(this);
        }

        public void rightToolbarItemClicked(object sender, RoutedEventArgs e)
        {
            this.nextClicked(sender, e);
        }

        public void addClicked(object sender, RoutedEventArgs e)
        {
            this.nextClicked(sender, e);
        }

        public void leftToolbarItemClicked(object sender, RoutedEventArgs e)
        {
            this.backClicked(sender, e);
        }

        private void onPasswordChanged(object sender, RoutedEventArgs e)
        {
            // Text colour follows the isBB flag: black when it is true, white otherwise.
            if (ElleBexerAppProperties.isBB())
            {
                (sender as System.Windows.Controls.PasswordBox).Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
            }
            else
            {
                (sender as System.Windows.Controls.PasswordBox).Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
            }

            // Only the lengths are checked, not whether the passwords match. For example, "abcd"
            // and "abc" give 4 and 3, so the save button stays hidden.
            if (passwordBox.Password.Length >= 4 &&
                rePasswordBox.Password.Length >= 4)
            {
                MainView.getInstance().saveButton.Visibility = Visibility.Visible;
            }
            else
            {
                MainView.getInstance().saveButton.Visibility = Visibility.Hidden;
            }
        }

        public void helpClicked(object sender, RoutedEventArgs e)
        {
            // Toggles the help panel. Hidden keeps its layout space, unlike Collapsed.
            this.help.Visibility =
                    (this.help.Visibility == System.Windows.Visibility.Visible) ?
                            System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
        }
    }
}

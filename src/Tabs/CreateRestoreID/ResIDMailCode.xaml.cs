/*
 * Restoration-code step of the assistant: the user types a code into restorationField, next goes
 * to RegisterNewIdentityAssistant.nextClickedOnResMail, and back goes to its backClicked. The
 * MainView save button appears once the code has at least four characters. The help text is built
 * on each click from the assistant's mail address, and its visibility is toggled.
 */
#region

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using BrariTro.Controller;
using BrariTro.Sources.Tabs;

#endregion

namespace BrariTro.Tabs.CreateRestoreID
{
    /// <summary>
    ///     Interaktionslogik für ResIDMailCode.xaml
    /// </summary>
    public partial class ResIDMailCode : UserControl, IToolbar
    {
        public ResIDMailCode()
        {
            InitializeComponent();
        }

        public void nextClicked(object sender, RoutedEventArgs args)
        {
            RegisterNewIdentityAssistant.getInstance().nextClickedOnResMail();
        }

        public void backClicked(object sender, RoutedEventArgs args)
        {
            RegisterNewIdentityAssistant.getInstance().backClicked(this);
        }

        public void rightToolbarItemClicked(object sender, RoutedEventArgs e)
        {
            nextClicked(sender, e);
        }

        public void leftToolbarItemClicked(object sender, RoutedEventArgs e)
        {
            backClicked(sender, e);
        }

        public void addClicked(object sender, RoutedEventArgs e)
        {
            nextClicked(sender, e);
        }

        private void onTextChanged(object sender, TextChangedEventArgs e)
        {
            // The changed box's text turns black when isBB returns true and white otherwise.
            if (ElleBexerAppProperties.isBB())
                (sender as TextBox).Foreground = new SolidColorBrush(Colors.Black);
            else
                (sender as TextBox).Foreground = new SolidColorBrush(Colors.White);

            // Only length is checked, not content. For example, a three-character code keeps the
            // button hidden.
            if (restorationField.Text.Length >= 4)
                MainView.getInstance().saveButton.Visibility = Visibility.Visible;
            else
                MainView.getInstance().saveButton.Visibility = Visibility.Hidden;
        }

        private void onLoaded(object sender, RoutedEventArgs e)
        {
            var bind = new RoutedCommand();
            bind.InputGestures.Add(new KeyGesture(Key.Enter));
            CommandBindings.Add(new CommandBinding(bind, nextClicked));
            Keyboard.Focus(restorationField);
            MainView.getInstance().showPositiveButton(true, false, SecLocString.getString("common_button_next"));
            MainView.getInstance().showNegativeButton(true, SecLocString.getString("back"));
        }

        public void helpClicked(object sender, RoutedEventArgs e)
        {
            // The address is fetched on every click, so the help always shows the assistant's
            // current value. It fills the only format argument of the localized text.
            var mailaddress = RegisterNewIdentityAssistant.getInstance().getMailAddress();
            help.Text = string.Format(SecLocString.getString("restore_password_helptext_dynamic"), mailaddress);
            // The text is rebuilt even when this click hides the help.
            help.Visibility = help.Visibility.Equals(Visibility.Visible) ? Visibility.Hidden : Visibility.Visible;
        }
    }
}

/*
 * Server step of the registration assistant: the user enters a server address, and next hands
 * control to RegisterNewIdentityAssistant.nextClickedOnServer. Before that hand-off the view shows
 * a progress indicator and covers its content. stopProgress removes both, and it is the only way
 * back to a usable view. The MainView save button shows only while the text contains a dot.
 */
#region

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrariTro.Controller;
using BrariTro.GUI;
using BrariTro.Sources.Tabs;

#endregion

namespace BrariTro.Tabs.CreateRestoreID
{
    /// <summary>
    ///     Interaktionslogik für RegIDServer.xaml
    /// </summary>
    public partial class RegIDServer : UserControl, IToolbar
    {
        public RegIDServer()
        {
            InitializeComponent();
        }

        public void rightToolbarItemClicked(object sender, RoutedEventArgs e)
        {
            nextClicked(sender, e);
        }

        public void addClicked(object sender, RoutedEventArgs e)
        {
            nextClicked(sender, e);
        }

        public void leftToolbarItemClicked(object sender, RoutedEventArgs e)
        {
            backClicked(sender, e);
        }

        public void backClicked(object sender, RoutedEventArgs e)
        {
            RegisterNewIdentityAssistant.getInstance().backClicked(this);
        }

        private void nextClicked(object sender, RoutedEventArgs e)
        {
            // Progress and cover are set before the assistant is called, so the view is already
            // blocked while the server step runs. Enter also arrives here through the command
            // bound in onLoaded.
            Dispatcher.Invoke(() =>
                {
                    progress.Visibility = Visibility.Visible;
                    CoverView.coverView(Content);
                }
            );

            RegisterNewIdentityAssistant.getInstance().nextClickedOnServer();
        }

        /// <summary>
        /// Reverses nextClicked by hiding the progress and removing the cover. Dispatcher.Invoke
        /// runs the work on the UI thread, so a caller on another thread can use it.
        /// </summary>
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
            // Only the presence of a dot is checked. For example, "example.org" shows the button
            // and "localhost" hides it.
            if ((sender as TextBox).Text.Contains('.'))
                MainView.getInstance().saveButton.Visibility = Visibility.Visible;
            else
                MainView.getInstance().saveButton.Visibility = Visibility.Hidden;
        }

        private void onLoaded(object sender, RoutedEventArgs e)
        {
            var bind = new RoutedCommand();
            bind.InputGestures.Add(new KeyGesture(Key.Enter));
            CommandBindings.Add(new CommandBinding(bind, nextClicked));
            Keyboard.Focus(serverField);
            MainView.getInstance().showNegativeButton(true, SecLocString.getString("back"));
            MainView.getInstance().showPositiveButton(true, false, SecLocString.getString("common_button_next"));
        }
    }
}

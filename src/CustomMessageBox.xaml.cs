/*
 * A message window whose text, title, icon and buttons are set through setters before it opens.
 * Buttons are only collected in a list. The Show and ShowDialog overrides first call
 * arrangeLayout, which rebuilds the button columns and the text/icon columns from that list and
 * the icon source, and then open the window. An icon column is added only when an icon source has
 * been set, and setNoMaxSize switches a 450-pixel width cap on or off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;

namespace BrariTro
{
    /// <summary>
    /// Interaktionslogik für CustomMessageBox.xaml
    /// </summary>
    public partial class CustomMessageBox : Window
    {
        private const int MARGIN_BETWEEN_BUTTONS = 10;
        private const int PADDING_BUTTON = 10;
        private const String STANDARD_ICON = @"/Resources/Images/Logo/logo.progress.4@2x.png";

        private const int PERCENT_TEXT = 70;
        private const int MARGIN_BETWEEN_TEXT_AND_ICON = 10;
        private const int MIN_BUTTON_SIZE = 75;

        /// <summary>
        /// Buttons added so far; they are placed into buttonGrid only when arrangeLayout runs.
        /// </summary>
        List<Button> buttons;

        private const int MAX_WIDTH = 450;
        
        public CustomMessageBox()
        {
            InitializeComponent();
            buttons = new List<Button>();
        }

        /// <summary>
        /// Each new button gets the shared padding, margin and minimum width and keeps the handler,
        /// but it stays off-screen until the next Show or ShowDialog.
        /// </summary>
        public void addButton(string caption, RoutedEventHandler handler)
        {
            Button button = new Button();
            button.Content = caption;
            button.Padding = new Thickness(PADDING_BUTTON, 0, PADDING_BUTTON, 0);
            button.Click += handler;
            button.Margin = new Thickness(MARGIN_BETWEEN_BUTTONS, 0, MARGIN_BETWEEN_BUTTONS, 0);
            button.MinWidth = MIN_BUTTON_SIZE;
            buttons.Add(button);
        }

        public void addOKButton()
        {
            // The OK button's handler only closes the window.
            addButton("OK", close);
        }

        private void close(Object sender, EventArgs e)
        {
            Close();
        }

        public void setText(String text)
        {
            alertText.Text = text;
            alertText.TextAlignment = TextAlignment.Center;
        }

        public void setIcon(String icon)
        {
            // Setting any source here makes arrangeLayout reserve an icon column.
            alertIcon.Source = new BitmapImage(new Uri(icon, UriKind.Relative));
        }
        

        public void setStandardIcon()
        {
            alertIcon.Source = new BitmapImage(new Uri(STANDARD_ICON, UriKind.Relative));
        }

        public void setTitle(String titlestring)
        {
            this.Title = titlestring;
        }

        /// <summary>
        /// Declared with new, so this hides Window.Show, and a call through a Window-typed
        /// reference skips arrangeLayout.
        /// </summary>
        public new void Show()
        {
            arrangeLayout();
            base.Show();
        }

        public new void ShowDialog()
        {
            arrangeLayout();
            base.ShowDialog();
        }

        private void arrangeLayout()
        {
            // A second Show places the buttons and columns anew.
            buttonGrid.Children.Clear();
            buttonGrid.ColumnDefinitions.Clear();
            textIconGrid.ColumnDefinitions.Clear();

            // Arrange buttons
            for(int i = 0; i < buttons.Count; i++)
            {
                ColumnDefinition column = new ColumnDefinition();
                // Star widths only set ratios, so integer 100 / count still gives equal columns;
                // for example, three buttons get 33* each.
                column.Width = new GridLength((100 / buttons.Count), GridUnitType.Star);
                buttonGrid.ColumnDefinitions.Add(column);
                Grid.SetRow(buttons.ElementAt(i), 3);
                Grid.SetColumn(buttons.ElementAt(i), i);
                buttonGrid.Children.Add(buttons.ElementAt(i));
            }
            
            // Arrange icon
            if (alertIcon.Source == null)
            {
                ColumnDefinition textColumn = new ColumnDefinition();
                textColumn.Width = new GridLength(1, GridUnitType.Star);
                textIconGrid.ColumnDefinitions.Add(textColumn);
            }
            else
            {
                ColumnDefinition iconColumn = new ColumnDefinition();
                // Icon and text split the width 30* to 70*.
                iconColumn.Width = new GridLength(100 - PERCENT_TEXT, GridUnitType.Star);
                textIconGrid.ColumnDefinitions.Add(iconColumn);

                ColumnDefinition textColumn = new ColumnDefinition();
                textColumn.Width = new GridLength(PERCENT_TEXT, GridUnitType.Star);
                textIconGrid.ColumnDefinitions.Add(textColumn);
                alertIcon.Visibility = Visibility.Visible;
                alertText.Margin = new Thickness(MARGIN_BETWEEN_TEXT_AND_ICON, 0, MARGIN_BETWEEN_TEXT_AND_ICON, 0);
            }
        }

        public void setNoMaxSize(bool noMaxSize)
        {
            if (noMaxSize)
            {
                // Removing the local value lets any style or default MaxWidth apply instead of the
                // 450 cap.
                this.ClearValue(MaxWidthProperty);
            }
            else
                this.MaxWidth = MAX_WIDTH;
        }
    }
}

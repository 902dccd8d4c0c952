/*
 * Steps through four sign-up intro pages. A counter from 0 to 3 picks the background image
 * signup{n}@2x.png and the text below it. Each click moves the counter by one, then shows or hides
 * the buttons so the left one is gone on page 0 and the right one on page 3. The click handlers
 * are wired from the markup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
namespace BrariTro.Tabs.IntroductionTab
{
    public partial class SignUpView : UserControl
    {
        /// <summary>
        /// Zero-based page index, kept between 0 and 3 by the button states.
        /// </summary>
        private int pageCount;

        private const int pages = 4;

        public SignUpView()
        {
            this.InitializeComponent();

            this.pageCount = 0;

            this.leftButton.IsEnabled = false;
            this.leftButton.Visibility = Visibility.Hidden;
            // Only the image is set for page 0; the text visibility comes from the markup.
            this.page.Source = new BitmapImage(new Uri("/Resources/Images/Backgrounds/signup" + this.pageCount + "@2x.png", UriKind.Relative));
        }

        private void rightClicked(object sender, RoutedEventArgs e)
        {
            pageCount++;
            page.Source = new BitmapImage(new Uri("/Resources/Images/Backgrounds/signup" + pageCount + "@2x.png", UriKind.Relative));
            leftButton.IsEnabled = true;
            leftButton.Visibility = Visibility.Visible;
            // Page 3 is the last, so the right button is hidden and disabled to stop further
            // increments.
            if (pageCount == 3)
            {
                rightButton.IsEnabled = false;
                rightButton.Visibility = Visibility.Hidden;
            }
            else
            {
                rightButton.IsEnabled = true;
                rightButton.Visibility = Visibility.Visible;
            }
            updateViewsForPage(pageCount);
        }

        private void leftClicked(object sender, RoutedEventArgs e)
        {
            pageCount--;
            page.Source = new BitmapImage(new Uri("/Resources/Images/Backgrounds/signup" + pageCount + "@2x.png", UriKind.Relative));
            rightButton.IsEnabled = true;
            rightButton.Visibility = Visibility.Visible;
            // Back on page 0, the left button is hidden so the counter cannot go below zero.
            if (pageCount == 0)
            {
                leftButton.IsEnabled = false;
                leftButton.Visibility = Visibility.Hidden;
            }
            else
            {
                leftButton.IsEnabled = true;
                leftButton.Visibility = Visibility.Visible;
            }
            updateViewsForPage(pageCount);
        }

        private void updateViewsForPage(int pageindex)
        {
            // Page 0 shows only page1text, and pages 1 to 3 show page2text with signup_text_{n}.
            // Cases 2 and 3 only replace the text, because page 1 is always reached first and has
            // already made page2text visible.
            switch (pageindex)
            {
                case 0:
                    page1text.Visibility = Visibility.Visible;
                    page2text.Visibility = Visibility.Hidden;
                    break;
                case 1:
                    page1text.Visibility = Visibility.Hidden;
                    page2text.Visibility = Visibility.Visible;
                    page2text.Text = SecLocString.getString("signup_text_1");
                    break;
                case 2:
                    page2text.Text = SecLocString.getString("signup_text_2");
                    break;
                case 3:
                    page2text.Text = SecLocString.getString("signup_text_3");
                    break;
                default:
                    break;
            }
        }
    }
}

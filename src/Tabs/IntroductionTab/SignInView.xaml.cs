/*
 * Steps through five sign-in intro pages. A counter from 0 to 4 picks the background image
 * signin{n}@2x.png and the text shown, and the left and right buttons are hidden and disabled at
 * the first and last page, so the counter cannot leave that range.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
namespace BrariTro.Tabs.IntroductionTab
{
	public partial class SignInView : UserControl
	{
		/// <summary>
		/// Zero-based page index, kept between 0 and 4 by the button states.
		/// </summary>
		private int pageCount;
		
		private const int pages = 5;
		
		public SignInView()
		{
			this.InitializeComponent();
			this.pageCount = 0;
			this.leftButton.IsEnabled = false;
			this.leftButton.Visibility = Visibility.Hidden;
			// The page text visibility here comes from the markup, since updateViewsForPage is not
			// called until the first click.
			this.page.Source = new BitmapImage(new Uri("/Resources/Images/Backgrounds/signin" + this.pageCount + "@2x.png", UriKind.Relative));
		}
		
		private void rightClicked(object sender, RoutedEventArgs e)
		{
			this.pageCount++;
			this.page.Source = new BitmapImage(new Uri("/Resources/Images/Backgrounds/signin" + this.pageCount + "@2x.png", UriKind.Relative));
			this.leftButton.IsEnabled = true;
			this.leftButton.Visibility = Visibility.Visible;
			// Page 4 is the last; hiding the right button stops any further increment.
			if (this.pageCount == 4)
			{
				this.rightButton.IsEnabled = false;
				this.rightButton.Visibility = Visibility.Hidden;
			}
			else
			{
				this.rightButton.IsEnabled = true;
				this.rightButton.Visibility = Visibility.Visible;
			}
			this.updateViewsForPage(this.pageCount);
		}
		
		private void leftClicked(object sender, RoutedEventArgs e)
		{
			this.pageCount--;
			this.page.Source = new BitmapImage(new Uri("/Resources/Images/Backgrounds/signin" + this.pageCount + "@2x.png", UriKind.Relative));
			this.rightButton.IsEnabled = true;
			this.rightButton.Visibility = Visibility.Visible;
			if (this.pageCount == 0)
			{
				this.leftButton.IsEnabled = false;
				this.leftButton.Visibility = Visibility.Hidden;
			}
			else
			{
				this.leftButton.IsEnabled = true;
				this.leftButton.Visibility = Visibility.Visible;
			}
			this.updateViewsForPage(this.pageCount);
		}
		
		private void updateViewsForPage(int pageindex)
		{
			// Page 0 shows only page1text, and pages 1 to 4 show page2text with signin_text_{n}.
			// Cases 2 to 4 only swap the text, because page 1 is always passed through first and
			// has already set the visibility.
			switch (pageindex)
			{
				case 0:
				this.page1text.Visibility = Visibility.Visible;
				this.page2text.Visibility = Visibility.Hidden;
				return;
				case 1:
				this.page1text.Visibility = Visibility.Hidden;
				this.page2text.Visibility = Visibility.Visible;
				this.page2text.Text = SecLocString.getString("signin_text_1");
				return;
				case 2:
				this.page2text.Text = SecLocString.getString("signin_text_2");
				return;
				case 3:
				this.page2text.Text = SecLocString.getString("signin_text_3");
				return;
				case 4:
				this.page2text.Text = SecLocString.getString("signin_text_4");
				return;
				default:
				return;
			}
		}
	}
}

/*
 * Code-behind for a three-step carousel: left and right buttons cycle an image and a caption, and
 * a separate button opens the portal's web address. The step field is the only state. Each arrow
 * click changes it, wrapping between 1 and 3, then reloads the image and the caption from it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using BrariTro.Messages;
using BrariTro.Model;

namespace BrariTro {
    public partial class PortalTab : UserControl {

        /// <summary>
        /// Current slide, kept within 1..3. Both the image file name and the caption key are
        /// derived from it.
        /// </summary>
        private int step;
        
        public PortalTab() {
            InitializeComponent();
            // Step 1 matches the image set in the XAML.
            step = 1;
            text.Text = textForStep(step);
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            // Process.Start hands the address to the system's default handler for it.
            System.Diagnostics.Process.Start("http://portal.example");
        }


        private void rightClick(object sender, RoutedEventArgs e)  {

            // Wraps forward, so after 3 comes 1.
            if (step < 3)
            {
                step = step + 1;
            }else {
                step = 1;
            }

            this.Dispatcher.Invoke(() => {

                // The file name is built from the step; for example, step 2 gives
                // "...cloud-portal2.png" as a relative resource URI.
                image.Source = new BitmapImage(new Uri("/Resources/Images/Backgrounds/sec-wp-tab-cloud-portal" + step + ".png", UriKind.Relative));
                text.Text = textForStep(step);

            });
        }

        private void leftClick(object sender, RoutedEventArgs e) {

            // Wraps backward, so before 1 comes 3.
            if (step > 1)
            {
                step = step - 1;
            }
            else 
            {
                step = 3;
            }

            this.Dispatcher.Invoke(() => {

                image.Source = new BitmapImage(new Uri("/Resources/Images/Backgrounds/sec-wp-tab-cloud-portal" + step + ".png", UriKind.Relative));
                text.Text = textForStep(step);

            });
        }

        /// <summary>
        /// Steps 1 and 2 share one title, and any step outside 1..3 gets null.
        /// </summary>
        private String titleForStep(int step) {

            switch (step)  {
                case 1:
                case 2:
                    return SecLocString.getString("portal_tab_title1_2");

                case 3: 
                    return SecLocString.getString("portal_tab_title3");
            }

            return null;

        }


        private String textForStep(int step) {

            switch (step) {
                case 1:
                    return SecLocString.getString("portal_tab_text1");

                case 2:
                    return SecLocString.getString("portal_tab_text2");

                case 3:
                    return SecLocString.getString("portal_tab_text3");
            }

            return null;

        }

    
    }
}

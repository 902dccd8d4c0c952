using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows;
using System;
using System.Windows.Media.Imaging;

namespace BrariTro.GUI
{
    /// <summary>
    /// Interaction logic for ElleBexProgress.xaml.
    /// This User Control will be used for indicating progress actions for ElleBexID.
    /// </summary>
    public partial class ElleBexProgress : UserControl
    {
        /// <summary>
        /// The default timer periodical milliseconds
        /// </summary>
        private const int PROGRESS_TIME_MS = 500;

        private DispatcherTimer animationTimer;
        private int step;

        public ElleBexProgress()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stops the animation when the control is no longer visible (hidden, collapsed or on a
        /// view that is not shown), otherwise starts it.
        /// </summary>
        private void changedVisibility(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!this.IsVisible)
            {
                stopAnimation();
                return;
            }
            startAnimation();
        }

        /// <summary>
        /// Stops the <see cref="animationTimer"/>.
        /// </summary>
        private void stopAnimation()
        {
            // animationTimer is assigned only in startAnimation, so this relies on a start having
            // run first.
            this.animationTimer.Stop();
        }

        /// <summary>
        /// Sets an image for starting the progress bar and starts the timer that changes the images.
        /// </summary>
        private void startAnimation()
        {
            // Reset so every start begins at frame 0.
            step = 0;
            BitmapImage img = new BitmapImage(new Uri("/Resources/Images/Logo/logo.progress.0@2x.png", UriKind.Relative));
            // OnLoad decodes the whole image at load time instead of on first use.
            img.CacheOption = BitmapCacheOption.OnLoad;

            image.Source = img;

            animationTimer = new DispatcherTimer(DispatcherPriority.Normal);
            // TimeSpan(days, hours, minutes, seconds, milliseconds) gives 500 ms per frame. Four
            // frames make one full cycle of two seconds.
            animationTimer.Interval = new TimeSpan(0, 0, 0, 0, PROGRESS_TIME_MS);
            animationTimer.Tick += advanceAnimation;
            animationTimer.IsEnabled = true;
            animationTimer.Start();
        }

        private void advanceAnimation(object sender, EventArgs e)
        {
            // Each tick shows the next frame: step 0 shows frame 1, 1 shows 2, 2 shows 3, and 3
            // shows frame 0 again and resets step, so frames cycle 0, 1, 2, 3, 0.
            switch (step)
            {
                case 0:
                    BitmapImage img1 = new BitmapImage(new Uri("/Resources/Images/Logo/logo.progress.1@2x.png", UriKind.Relative));
                    img1.CacheOption = BitmapCacheOption.OnLoad;

                    image.Source = img1;
                    step++;
                    break;
                case 1:
                    BitmapImage img2 = new BitmapImage(new Uri("/Resources/Images/Logo/logo.progress.2@2x.png", UriKind.Relative));
                    img2.CacheOption = BitmapCacheOption.OnLoad;

                    image.Source = img2;
                    step++;
                    break;
                case 2:
                    BitmapImage img3 = new BitmapImage(new Uri("/Resources/Images/Logo/logo.progress.3@2x.png", UriKind.Relative));
                    img3.CacheOption = BitmapCacheOption.OnLoad;

                    image.Source = img3;
                    step++;
                    break;
                case 3:
                    BitmapImage img4 = new BitmapImage(new Uri("/Resources/Images/Logo/logo.progress.0@2x.png", UriKind.Relative));
                    img4.CacheOption = BitmapCacheOption.OnLoad;

                    image.Source = img4;
                    step = 0;
                    break;
                default:
                    break;
            }
        }
    }
}

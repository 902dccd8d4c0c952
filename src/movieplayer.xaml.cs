using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace BrariTro
{
    /// <summary>
    /// Interaction logic for MoviePlayer.xaml
    /// </summary>
    public partial class MoviePlayer : Window
    {
        private MediaPlayer player;
        public MoviePlayer()
        {
            InitializeComponent();
            this.Closed += stopVideo;
        }

        /**
         * Play the local video file if Windows Media Player 10 or newer is installed, otherwise open the remote video file in the browser.
         */
        public void signInVideo()
        {
           // This Active Setup entry must exist and report IsInstalled as 1; in every other case
           // the video opens in the browser instead.
           RegistryKey AX = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Active Setup\Installed Components\{22d6f312-b0f6-11d0-94ab-0080c74c7e95}");
           if(AX != null && (int)AX.GetValue("IsInstalled")==1)
            {
                string version = (string)AX.GetValue("Version");
                // Keeps the text before the first comma as the major version, e.g. "12,0,1,2"
                // gives 12; only a major version above 9 plays locally.
                version = version.Substring(0, version.IndexOf(",")); //get first number of Version
                if(Int32.Parse(version)>9)
                {
                    Uri resourceUri = new Uri(@"Resources\Movie\SignInWithElleBexID.mp4", UriKind.Relative);
                    player = new MediaPlayer();
                    player.Open(resourceUri);

                    VideoDrawing videoDrawing = new VideoDrawing();
                    // The window is sized to this drawing, the same 400 by 226 as the XAML
                    // default, so the video fills it without scaling.
                    videoDrawing.Rect = new Rect(0, 0, 400.0d, 226.0d);
                    this.Width = videoDrawing.Rect.Width;
                    this.Height = videoDrawing.Rect.Height;
                    videoDrawing.Player = player;
                    player.Play();
                    // The video is painted as the window background through a brush, so the empty
                    // Grid adds nothing over it.
                    DrawingBrush drawingBrush = new DrawingBrush(videoDrawing);
                    this.Background = drawingBrush;
                } else
                {
                    System.Diagnostics.Process.Start("https://www.vendor.example/video/SignInWithElleBexID.m4v.mp4");
                }
            } else
            {
                // Same remote address as the branch above, opened with the system's default
                // handler for the link.
                System.Diagnostics.Process.Start("https://www.vendor.example/video/SignInWithElleBexID.m4v.mp4");
            }
            AX?.Close();
        }

        private void stopVideo(Object sender, EventArgs e)
        {
            // No player exists when the video was opened in the browser.
            player?.Close();
        }
    }
}

/*
 * Shows short-lived notifications on top of a Canvas or Grid and removes them after a fixed delay.
 * Each showMessage overload builds a fresh OverlayMessage, fills in its text and icon, adds it to
 * the given view, then calls startTimer with that view. The timer's first tick calls
 * removeMessageFromView, which stops the timer and takes out the first OverlayMessage found among
 * the view's children. With several messages shown at once, that is the earliest one still
 * present, not necessarily the one this timer's message added.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace BrariTro.GUI
{
    /// <summary>
    /// Interaction logic for OverlayMessage.xaml.
    /// This User Control will be used for indicating help notifications from ElleBexID.
    /// </summary>
    public partial class OverlayMessage : UserControl
    {
        /// <summary>
        /// Timer periodical seconds
        /// </summary>
        private const int MESSAGE_TIME_SECONDS = 3;

        /// <summary>
        /// Constructs an OverlayMessage instance.
        /// </summary>
        public OverlayMessage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows a notification with a title, a message text and an icon in the given view and removes it after a short time.
        /// </summary>
        /// <param name="ptitle">The notification title</param>
        /// <param name="ptext">The notification message</param>
        /// <param name="picon">The path of the icon</param>
        /// <param name="view">The view where an OverlayMessage instance will be added and display</param>
        public static void showMessage(string ptitle, string ptext, string picon, object view)
        {
            // A new instance is created on every call, so several messages can sit in the same
            // view at once.
            OverlayMessage helpmessage = new OverlayMessage();

            helpmessage.Dispatcher.Invoke(() =>
            {
                // Each overload fixes the text column width at 285.
                helpmessage.textStack.Width = 285;
                helpmessage.titleText.Text = ptitle;
                helpmessage.messageText.Text = ptext;
                // The Uri constructor without a UriKind needs an absolute path or URI, so picon
                // must be absolute; a relative string like the one in the checkmark overload would
                // throw here.
                helpmessage.icon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(picon));
            });
            
            // If view is neither a Canvas nor a Grid, nothing is added, yet the timer below is
            // still started.
            if (view is Canvas)
            {
                // Pinned to the canvas origin; the Grid branch sets no row or column, so there the
                // message sits in the first cell.
                Canvas.SetTop(helpmessage, 0);
                Canvas.SetLeft(helpmessage, 0);
                ((Canvas)view).Children.Add(helpmessage);
            }
            else if (view is Grid)
            {
                ((Grid)view).Children.Add(helpmessage);
            }

            startTimer(view);
        }

        /// <summary>
        /// Like the titled overload but without a title: the title element is set to Hidden, which,
        /// unlike Collapsed, still keeps its layout space.
        /// </summary>
        public static void showMessage(string ptext, string picon, object view)
        {
            OverlayMessage helpmessage = new OverlayMessage();

            helpmessage.Dispatcher.Invoke(() =>
            {
                helpmessage.textStack.Width = 285;
                helpmessage.title.Visibility = Visibility.Hidden;
                helpmessage.messageText.Text = ptext;
                helpmessage.icon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(picon));
            });

            if (view is Canvas)
            {
                Canvas.SetTop(helpmessage, 0);
                Canvas.SetLeft(helpmessage, 0);
                ((Canvas)view).Children.Add(helpmessage);
            }
            else if (view is Grid)
            {
                ((Grid)view).Children.Add(helpmessage);
            }

            startTimer(view);
        }

        /// <summary>
        /// Text-only variant that always shows the white checkmark icon, loaded through a relative
        /// resource URI.
        /// </summary>
        public static void showMessage(string ptext, object view)
        {
            OverlayMessage helpmessage = new OverlayMessage();

            helpmessage.Dispatcher.Invoke(() =>
            {
                helpmessage.textStack.Width = 285;
                helpmessage.title.Visibility = Visibility.Hidden;
                helpmessage.messageText.Text = ptext;
                helpmessage.icon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("/Resources/Images/Icons/white_checkmark.png", UriKind.Relative));
            });
            
            if (view is Canvas)
            {
                Canvas.SetTop(helpmessage, 0);
                Canvas.SetLeft(helpmessage, 0);
                ((Canvas)view).Children.Add(helpmessage);
            }
            else if (view is Grid)
            {
                ((Grid)view).Children.Add(helpmessage);
            }

            startTimer(view);
        }
        
        public static void removeMessageFromView(object view, DispatcherTimer timer)
        {
            // Stopping first makes the timer fire only once; the removal then runs through the
            // view's Dispatcher.
            timer.Stop();
            ((UIElement)view).Dispatcher.Invoke(() =>
            {
                if (view is Canvas)
                {
                    foreach (UIElement element in ((Canvas)view).Children)
                    {
                        if (element is OverlayMessage)
                        {
                            ((Canvas)view).Children.Remove(element);
                            // Returning right after Remove is required, because continuing the
                            // foreach over a collection that has just changed would throw.
                            return;
                        }
                    }
                }
                else if (view is Grid)
                {
                    foreach (UIElement element in ((Grid)view).Children)
                    {
                        if (element is OverlayMessage)
                        {
                            ((Grid)view).Children.Remove(element);
                            return;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Each call creates its own timer. TimeSpan(0, 0, 0, 3) is days, hours, minutes, seconds,
        /// so a message stays for three seconds.
        /// </summary>
        public static void startTimer(object view)
        {
            DispatcherTimer animationTimer = new DispatcherTimer(DispatcherPriority.Normal);
            animationTimer.Interval = new TimeSpan(0, 0, 0, MESSAGE_TIME_SECONDS);
            // The lambda captures animationTimer, which is assigned before any tick can fire, so
            // removeMessageFromView receives the timer it must stop.
            animationTimer.Tick += ((s, args) =>
            {
                removeMessageFromView(view, animationTimer);
            });
            animationTimer.IsEnabled = true;
            animationTimer.Start();
        }
    }
}

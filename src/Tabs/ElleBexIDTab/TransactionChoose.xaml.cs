/*
 * A WPF view that lets the user accept or reject the transaction of an authentication session. It
 * lists the session's metadata as rows and forwards accept, reject, back and help to the shared
 * AuthenticationAccessPassChooser instance. A working flag ignores further accept or reject clicks
 * until stopProgress clears it. showProgress and stopProgress run on the dispatcher and swap the
 * metadata panel for a covered progress state. When the view becomes visible, it sets the main
 * view's buttons and title.
 */
using System;
using BrariTro.Sources.Tabs;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using BrariTro.Controller;
using BrariTro.Sources.Tabs.ElleBexIDTab;
using BrariTro.Model;
using BrariTro.GUI;

namespace BrariTro.Tabs.ElleBexIDTab
{
    /// <summary>
    /// Interaction logic for TransactionChoose.xaml
    /// </summary>
    public partial class TransactionChoose : System.Windows.Controls.UserControl, Chooser, IToolbar
    {
        /// <summary>
        /// Set by accept and reject and cleared only by stopProgress; showProgress leaves it alone.
        /// </summary>
        private bool working = false;

        public TransactionChoose()
        {

            InitializeComponent();
        }
        /// <summary>
        /// Add and right-toolbar clicks have no effect in this view.
        /// </summary>
        public void addClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            
        }

        public void rightToolbarItemClicked(object sender, System.Windows.RoutedEventArgs e)
        {

        }

        public void leftToolbarItemClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            this.backClicked(sender, e);
        }

        public void showMetaData(AuthenticationSession session)
        {
            // Each entry is read as a title at index 0 and a value at index 1, so it needs at
            // least two elements. Rows are appended, and metaInfo is not cleared first.
            foreach (string[] metaEntry in session.getTransactionMetaInfo())
            {
                Log.write("Showing MetaData Entry: '" + metaEntry[0] + "' Value: '" + metaEntry[1] + "'");
                // For example, ["", "100"] gives an untitled row "100", and ["Amount", ""] gives
                // an untitled row "Amount". ["Amount", "100"] falls through to a titled row.
                if (metaEntry[0].Equals(""))
                {
                    // show contained data without title
                    MetaInfoItemNoTitle item = new MetaInfoItemNoTitle(metaEntry[1]);
                    metaInfo.Children.Add(item);
                }
                else if (metaEntry[1].Equals(""))
                {
                    // show title without contained data
                    MetaInfoItemNoTitle item = new MetaInfoItemNoTitle(metaEntry[0]);
                    metaInfo.Children.Add(item);
                }
                else
                {
                    // default. show complete meta info
                    MetaInfoItem item = new MetaInfoItem(metaEntry[0], metaEntry[1]);
                    metaInfo.Children.Add(item);
                }
            }
        }

        private void acceptClicked(object sender, RoutedEventArgs e)
        {
            // A second click while a decision is pending is dropped.
            if(this.working)
              return;

            this.working = true;
            AuthenticationAccessPassChooser.getInstance().acceptSession();
        }

        private void rejectClicked(object sender, RoutedEventArgs e)
        {
          if(this.working)
            return;

            this.working = true;
            AuthenticationAccessPassChooser.getInstance().rejectSession();
        }


        private void backClicked(object sender, RoutedEventArgs e)
        {
            AuthenticationAccessPassChooser.getInstance().backClicked();
        }

        public void showProgress()
        {
          this.Dispatcher.Invoke((Action)(() => 
            {
                // Covers the current content, then hides the metadata and shows the indicator.
                CoverView.coverView(this.Content);

                this.metaInfo.Visibility = Visibility.Hidden;
                this.progress.Visibility = Visibility.Visible;
            }));
        }

        public void stopProgress(bool showTags)
        {
          this.Dispatcher.Invoke((Action)(() =>{
                CoverView.removeFromView(this.Content);
                this.metaInfo.Visibility = Visibility.Visible;
                this.progress.Visibility = Visibility.Hidden;
                // Clearing working here re-enables accept and reject after the chooser finishes.
                this.working = false;
          }));
        }

        private void helpClicked(object sender, RoutedEventArgs e)
        {
            AuthenticationAccessPassChooser.getInstance().helpClicked();
        }

        private void getsVisible(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is true when the view becomes visible; becoming hidden changes nothing.
            if ((bool)e.NewValue)
            {
                MainView.getInstance().showNegativeButton(false, SecLocString.getString("common_button_cancel"));
                MainView.getInstance().showPositiveButton(false, false);
                MainView.getInstance().setTitle(SecLocString.getString("confirm"));
            }
        }
    }
}

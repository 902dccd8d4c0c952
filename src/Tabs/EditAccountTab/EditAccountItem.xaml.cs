/*
 * A list row control that exposes its XAML image and text elements as public fields. It tints its
 * own background while the pointer is over it and clears it when the pointer leaves.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace BrariTro.Tabs.EditAccountTab
{
    /// <summary>
    /// Interaction logic for EditAccountItem.xaml
    /// </summary>
    public partial class EditAccountItem : UserControl
    {
        public TextBlock text;
        public Image image;

        public EditAccountItem()
        {
            InitializeComponent();

            image = imageView;
            text = textView;
        }

        private void mouseEnter(Object sender, MouseEventArgs e)
        {
            // An alpha of 50 out of 255 gives white at about 20% opacity, so the row content stays
            // visible under the highlight.
            this.Background = new SolidColorBrush(Color.FromArgb(50, 255, 255, 255));
        }

        private void mouseleave(Object sender, MouseEventArgs e)
        {
            this.Background = null;
        }
    }
}

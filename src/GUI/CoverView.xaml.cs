using System.Windows.Controls;
using System.Windows;

namespace BrariTro.GUI
{
    /// <summary>
    /// Interaction logic for CoverView.xaml.
    /// This User Control will be used for covering the QRLoginView with or without an AccountView during progress actions.
    /// </summary>
    public partial class CoverView : UserControl
    {
        /// <summary>
        /// Constructs a CoverView instance.
        /// </summary>
        public CoverView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adds and shows a CoverView in the given view element, which depends on the type of the view.
        /// </summary>
        /// <param name="view">The view element in which a CoverView will be added and show</param>
        public static void coverView(object view)
        {
            CoverView cover = new CoverView();
            // The size is fixed at 395 by 350 whatever the size of the host view.
            cover.Height = 395;
            cover.Width = 350;

            if (view is Canvas)
            {
                Canvas.SetLeft(cover, 0);
                Canvas.SetTop(cover, 0);
                // ZIndex 100 lifts the cover above siblings that keep the default of zero.
                Canvas.SetZIndex(cover, 100);
                ((Canvas)view).Children.Add(cover);
            }
            else if (view is Grid)
            {
                int span_row_count = (view as Grid).RowDefinitions.Count;
                int span_column_count = (view as Grid).ColumnDefinitions.Count;

                // Canvas.SetZIndex sets the Panel ZIndex property, so it also applies to Grid
                // children.
                Canvas.SetZIndex(cover, 100);

                // A Grid with no definitions has one implicit row and column, and a span must be
                // at least one, so setting it is skipped.
                if (span_row_count > 0)
                {
                    Grid.SetRowSpan(cover, span_row_count);
                }
                if (span_column_count > 0)
                {
                    Grid.SetColumnSpan(cover, span_column_count);
                }

                ((Grid)view).Children.Add(cover);
            }
        }

        /// <summary>
        /// Removes the CoverView instance, which is in the given element, depends on the type of the element.
        /// </summary>
        /// <param name="content">The element from which the CoverView will be removed</param>
        public static void removeFromView(object content)
        {
            if (content is Canvas)
            {
                foreach (UIElement element in ((Canvas)content).Children)
                {
                    if (element is CoverView)
                    {
                        ((Canvas)content).Children.Remove(element);
                        // Returning right after Remove stops the enumeration of the changed
                        // collection. Only the first cover is removed, so each coverView call
                        // needs its own removal.
                        return;
                    }
                }
            }
            else if (content is Grid)
            {
                foreach (UIElement element in ((Grid)content).Children)
                {
                    if (element is CoverView)
                    {
                        ((Grid)content).Children.Remove(element);
                        return;
                    }
                }
            }
        }
    }
}

using System.Windows;

namespace BrariTro.Sources.Tabs
{
    /// <summary>
    /// A view shown in a tab, which MainView hands the clicks of its toolbar buttons: the left
    /// (back, edit, done) button, the add button and the save button.
    /// </summary>
    public interface IToolbar
    {
        void leftToolbarItemClicked(object sender, RoutedEventArgs e);

        void rightToolbarItemClicked(object sender, RoutedEventArgs e);

        void addClicked(object sender, RoutedEventArgs e);
    }
}

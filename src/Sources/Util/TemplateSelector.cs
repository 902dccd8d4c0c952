/*
 * Picks a list item template: a MobileAuthAccount item gets the IDCell resource, or IDCellEdit
 * when the selector was built in edit mode, and any other item gets null.
 */
using System.Windows;
using System.Windows.Controls;
using BrariTro.Model;

namespace BrariTro.Sources.Util
{
    class TemplateSelector : DataTemplateSelector
    {
        private bool edit;
        public TemplateSelector(bool pEdit) {
            edit = pEdit;
        }
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The exact type comparison means subclasses of MobileAuthAccount also get null.
            if (item.GetType().Equals(typeof(MobileAuthAccount)))
            {
                if(!edit)
                    return Application.Current.FindResource("IDCell") as DataTemplate;
                else
                    return Application.Current.FindResource("IDCellEdit") as DataTemplate;
            }
            else
            {
                return null;
            }
        }
    }
}

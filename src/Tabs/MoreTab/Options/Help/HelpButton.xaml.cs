/*
 * A help-topic row control that exposes its XAML image, text and button as public fields, so
 * HelpView can set the caption and attach the click handler.
 */
using System.Windows;
using System.Windows.Controls;

namespace BrariTro.Tabs.MoreTab.Options.Help
{
    /// <summary>
    /// Interaction logic for HelpButton.xaml
    /// </summary>
    public partial class HelpButton : UserControl
    {
        public Image image;
        public TextBlock text;
        public Button button;

        public HelpButton()
        {
            InitializeComponent();
            image = imageView;
            text = textView;
            button = buttonView;
        }
    }
}

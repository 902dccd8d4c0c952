using System.Windows.Controls;

namespace BrariTro.Tabs.ElleBexIDTab
{
    /// <summary>
    /// Interaction logic for MetaInfoItem.xaml
    /// </summary>
    public partial class MetaInfoItem : UserControl
    {
        public TextBlock title;
        public TextBlock value;

        /// <summary>
        /// Creates a new MetaInfoItem with a title and a value.
        /// </summary>
        public MetaInfoItem(string titleString, string valueString)
        {
            // Must run first: the named TextBlocks are only set once the XAML has loaded.
            this.InitializeComponent();
            this.title = titleTextBlock;
            this.value = valueTextBlock;
            this.title.Text = titleString + " :";
            // An empty title shows nothing rather than a lone " :". A null title throws here.
            if (titleString.Equals(""))
            {
                this.title.Text = "";
            }
            this.value.Text = valueString;
        }
    }
}

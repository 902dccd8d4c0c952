using System.Windows.Controls;

namespace BrariTro.Tabs.ElleBexIDTab
{
    /// <summary>
    /// Interaction logic for MetaInfoItemNoTitle.xaml
    /// </summary>
    public partial class MetaInfoItemNoTitle : UserControl
    {
        public TextBlock value;

        /// <summary>
        /// Creates a new MetaInfoItemNoTitle with a value.
        /// </summary>
        public MetaInfoItemNoTitle(string valueString)
        {
            // Runs first so valueTextBlock is set before it is stored and written.
            this.InitializeComponent();
            this.value = valueTextBlock;
            this.value.Text = valueString;
        }
    }
}

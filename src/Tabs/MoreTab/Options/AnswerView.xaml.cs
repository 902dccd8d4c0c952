using System.Windows;
using System.Windows.Controls;

namespace BrariTro.Tabs.MoreTab.Options
{
    /// <summary>
    /// A help question and its answer; Back returns to the help topics.
    /// </summary>
    public partial class AnswerView : UserControl
    {
        public HelpView helpView;
        public ContentControl container;

        public AnswerView(string question, string answer)
        {
            InitializeComponent();
            questionText.Text = question;
            answerText.Text = answer;
        }

        private void backClicked(object sender, RoutedEventArgs e)
        {
            container.Content = helpView;
        }
    }
}

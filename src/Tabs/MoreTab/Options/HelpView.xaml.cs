/*
 * Lists help topics as HelpButton rows and replaces the shared container's content with an
 * AnswerView for the chosen topic. Topic text comes in pairs from the HelpTopics resources. The
 * caller must set container and moreView before any click.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using BrariTro.Tabs.MoreTab.Options.Help;
using BrariTro.Resources;

namespace BrariTro.Tabs.MoreTab.Options
{
    /// <summary>
    /// Interaction logic for HelpView.xaml
    /// </summary>
    public partial class HelpView : UserControl
    {
        public const int NUMBER_OF_TOPICS = 11;


        public ContentControl container;
        public MoreTab moreView;

        public HelpView()
        {
            InitializeComponent();

            for(int i = 0; i < NUMBER_OF_TOPICS; ++i)
            {
                HelpButton button = new HelpButton();
                button.text.Text = HelpTopics.ResourceManager.GetString("String" + (i * 2));
                button.button.Click += helpClicked;
                // The topic index is boxed into Tag and unboxed as int in helpClicked.
                button.button.Tag = i;

                stackPanel.Children.Add(button);
            }
        }

        public void helpClicked(Object sender, RoutedEventArgs e)
        {
            int questionIndex = (int)((Button)sender).Tag;
            String q = HelpTopics.ResourceManager.GetString("String" + (questionIndex * 2));
            // Topic i uses String(2i) as its question and String(2i+1) as its answer, so topic 3
            // reads String6 and String7.
            String a = HelpTopics.ResourceManager.GetString("String" + (questionIndex * 2 + 1));

            AnswerView view = new AnswerView(q, a);
            // The answer view gets this view and the container so that its own back action can
            // return to the list.
            view.helpView = this;
            view.container = container;
            container.Content = view;
        }

        public void backClicked(Object sender, RoutedEventArgs e)
        {
            container.Content = moreView;
            Application.Current.MainWindow.Title = "More";
        }
    }
}

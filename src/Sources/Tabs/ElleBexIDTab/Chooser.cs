namespace BrariTro.Sources.Tabs.ElleBexIDTab
{
    /// <summary>
    /// A view on which a pending sign-in is answered: TicketChoose (access pass icons) or
    /// TransactionChoose (accept or reject).
    /// </summary>
    public interface Chooser
    {
        void showProgress();

        void stopProgress(bool showTags);
    }
}

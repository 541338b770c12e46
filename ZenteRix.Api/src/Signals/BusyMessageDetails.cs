namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Whether something is busy, and the text to show meanwhile.
    /// </summary>
    public sealed class BusyMessageDetails
    {
        public BusyMessageDetails(bool isBusy, string message = null)
        {
            IsBusy = isBusy;
            Message = message;
        }

        public bool IsBusy { get; }

        public string Message { get; }
    }
}

namespace ZenteRix.Api.Initialisation
{
    /// <summary>
    /// The outcome of an initialiser; a failure carries the message shown to the user before the program stops.
    /// </summary>
    public sealed class InitialisationResult
    {
        public static readonly InitialisationResult Success = new InitialisationResult(InitialisationStatus.Success, null);

        public InitialisationResult(InitialisationStatus status, string errorMessage)
        {
            Status = status;
            ErrorMessage = errorMessage;
        }

        public InitialisationStatus Status { get; }

        public string ErrorMessage { get; }
    }
}

namespace ZenteRix.Api.Presentation.Signals
{
    /// <summary>
    /// The display to bring forward and the parameter to select on it.
    /// </summary>
    public sealed class NavigateToDisplayDetails
    {
        public NavigateToDisplayDetails(string displayIdentity, string parameterIdentifier)
        {
            DisplayIdentity = displayIdentity;
            ParameterIdentifier = parameterIdentifier;
        }

        public string DisplayIdentity { get; }

        public string ParameterIdentifier { get; }
    }
}

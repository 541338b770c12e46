using System;
using ZenteRix.Api.Initialisation;

namespace ZenteRix.Api.Exceptions
{
    /// <summary>
    /// Thrown by the bootstrapper when an initialiser fails; the program shows the result's message and stops.
    /// </summary>
    public sealed class FatalInitialisationException : Exception
    {
        public FatalInitialisationException(InitialisationResult initialisationResult)
            : base(initialisationResult.ErrorMessage)
        {
            InitialisationResult = initialisationResult;
        }

        public InitialisationResult InitialisationResult { get; }
    }
}

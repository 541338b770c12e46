using System;

namespace ZenteRix.Api.Exceptions
{
    /// <summary>
    /// Thrown when a saved file (a workbook, a plug-in's configuration) cannot be read back; the inner exception tells
    /// why.
    /// </summary>
    public sealed class AtlasWorkbookDeserialisationException : Exception
    {
        public AtlasWorkbookDeserialisationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

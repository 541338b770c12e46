using System;
using System.IO;

namespace ZenteRix.Api
{
    /// <summary>
    /// An open file; disposing it closes the file.
    /// </summary>
    public interface IFileStreamAdapter : IDisposable
    {
        Stream Stream { get; }
    }
}

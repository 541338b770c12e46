using System.Collections.Generic;

namespace ZenteRix.Api.Data.DataSource
{
    /// <summary>
    /// A data source over a list of session files.
    /// </summary>
    public interface ITransientFilesDataSource : IDataSource
    {
        List<string> FilePaths { get; set; }
    }
}

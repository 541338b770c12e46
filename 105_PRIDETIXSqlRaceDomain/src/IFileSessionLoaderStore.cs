using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.FileSession;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Discovers file session loader plugins and maps file extensions to them.
    /// </summary>
    internal interface IFileSessionLoaderStore
    {
        /// <summary>
        /// The name of the attribute in plugin bases that specifies associate file types
        /// </summary>
        string AssociateFileTypeAttributeName { get; }

        /// <summary>
        /// Will add the path to the plugin directory paths (will contain duplicates) and then compose the file session loaders.
        /// </summary>
        /// <param name="path">The path to add.</param>
        void AddPathAndCompose(string path);

        /// <summary>
        /// Gets the all available file extensions. If there are two file types that share the same extension, then there will be multiple entries in the returned list of that extension.
        /// </summary>
        IEnumerable<string> GetAllAvailableExtensions();

        /// <summary>
        /// Gets the available file extensions. If there are two file types that share the same extension, then there will be multiple entries in the returned list of that extension.
        /// </summary>
        IEnumerable<string> GetAvailableExtensions();

        /// <summary>
        /// Gets the dependent file extensions.
        /// </summary>
        /// <returns>List of unique extensions that are part of an associated file type</returns>
        IEnumerable<string> GetDependentFileExtensions();

        /// <summary>
        /// Finds a file session loader that know how to load the supplied file.
        /// </summary>
        /// <param name="filePath">The file path to a file session.</param>
        /// <param name="detailsOnly">True to load only the details.</param>
        ISessionLoader GetSessionLoaderForFile(string filePath, bool detailsOnly);

        /// <summary>
        /// Unloads all the sessions for the supplied file.
        /// </summary>
        /// <param name="fileSessionPath">The file session to unload.</param>
        void UnloadAndRemove(string fileSessionPath);
    }
}

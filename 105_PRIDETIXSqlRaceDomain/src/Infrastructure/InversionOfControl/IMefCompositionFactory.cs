using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl
{
    /// <summary>
    /// Finds plugin types in the given folders and exposes the instances it loads.
    /// </summary>
    internal interface IMefCompositionFactory<out T> : IDisposable
    {
        /// <summary>
        /// Gets the loaded types.
        /// </summary>
        IEnumerable<T> LoadedTypes { get; }

        /// <summary>
        /// Discovers services from the supplied path to look at
        /// </summary>
        /// <param name="path"></param>
        void AddPathAndCompose(string path);

        /// <summary>
        /// Same as AddPathAndCompose, but it also searches the subfolders.
        /// </summary>
        void AddPathAndComposeRecursively(string path);

        /// <summary>
        /// Gets the values of the loaded types
        /// </summary>
        /// <param name="attributeNames"></param>
        /// <returns></returns>
        IEnumerable<string> GetAttributeValues(params string[] attributeNames);

        /// <summary>
        /// Gets the loaded type where attribute exists.
        /// </summary>
        /// <param name="attributeName">Name of the attribute.</param>
        /// <param name="predicate">The predicate criteria to fulfill</param>
        /// <returns></returns>
        T GetLoadedTypeWhereAttributeMatches(string attributeName, Predicate<object> predicate);

        /// <summary>
        /// Gets the instance of the custom composer plugin that matches the listed attribute
        /// </summary>
        /// <param name="attributeName"></param>
        /// <param name="attributeValue"></param>
        /// <returns></returns>
        T GetLoadedTypeWithAttribute(string attributeName, string attributeValue);
    }
}

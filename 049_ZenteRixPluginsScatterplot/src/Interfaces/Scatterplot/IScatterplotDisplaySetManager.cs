using System.Collections.Generic;
using ZenteRix.Api.Core;

namespace ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot
{
    /// <summary>
    /// The manager of all the defined scatterplots for a session.
    /// </summary>
    internal interface IScatterplotDisplaySetManager
    {
        /// <summary>
        /// Get the display set provider. Will return <c>null</c> if there's no display set provider for the given identity.
        /// </summary>
        /// <param name="scopeIdentity">The scope identity</param>
        /// <returns>Display set provider created with InitialiseDisplaySetProvider, or <c>null</c></returns>
        IScatterplotDisplaySetProvider GetDisplaySetProvider(IScopeIdentity scopeIdentity);

        /// <summary>
        /// Retrieves the collection of display set view models for the provided identity.
        /// </summary>
        /// <param name="scopeIdentity">The scope identity</param>
        /// <returns>The collection of display set view models</returns>
        IEnumerable<IScatterplotDisplaySetViewModel> GetDisplaySetViewModelsForScope(IScopeIdentity scopeIdentity);

        /// <summary>
        /// Retrieves the collection of scatterplot display sets for the provided identity.
        /// </summary>
        /// <param name="scopeIdentity">The scope identity</param>
        /// <returns>The collection of scatterplot display sets</returns>
        IEnumerable<IScatterplotDisplaySet> GetDisplaySetsForScope(IScopeIdentity scopeIdentity);

        /// <summary>
        /// Gets a value indicating whether [use z axis] for the specified scope identity
        /// </summary>
        /// <param name="scopeIdentity">The scope identity.</param>
        /// <returns><c>true</c> if [use z axis]; otherwise, <c>false</c>.</returns>
        bool GetUseZAxis(IScopeIdentity scopeIdentity);

        /// <summary>
        /// Set or replace the display set provider for a particular scope.
        /// </summary>
        /// <param name="scopeIdentity">The scope identity</param>
        /// <param name="displaySetProvider">The display set proivider</param>
        /// <returns>The display set provider for the scope</returns>
        IScatterplotDisplaySetProvider InitialiseDisplaySetProvider(IScopeIdentity scopeIdentity, IScatterplotDisplaySetProvider displaySetProvider);

        /// <summary>
        /// Removes the display set provider for the provided identity.
        /// </summary>
        /// <param name="scopeIdentity">The scope identity</param>
        void RemoveDisplaySetProvider(IScopeIdentity scopeIdentity);

        /// <summary>
        /// Sets a value indicating whether the specified scope identity is deleting a parameter from a display set.
        /// </summary>
        /// <param name="scopeIdentity">The scope identity.</param>
        /// <param name="value"><c>true</c> if [is user deleting parameter] otherwise, <c>false</c>.</param>
        void SetIsUserDeletingParameter(IScopeIdentity scopeIdentity, bool value);

        /// <summary>
        /// Sets a value indicating whether [use parameter colors] on the display sets for the specified scope identity
        /// For the scatterplot, each point in the set gets the color of the parameter that set it, and
        /// so there is no requirement that a set only have one color.
        /// </summary>
        /// <param name="scopeIdentity">The scope identity.</param>
        /// <param name="value"><c>true</c> if [use parameter colors]; otherwise, <c>false</c>.</param>
        void SetUseParameterColors(IScopeIdentity scopeIdentity, bool value);

        /// <summary>
        /// Sets a value indicating whether the display sets for the specified scope identity use a z axis.
        /// </summary>
        /// <param name="scopeIdentity">The scope identity.</param>
        /// <param name="value"><c>true</c> if [use z axis]; otherwise, <c>false</c>.</param>
        void SetUseZAxis(IScopeIdentity scopeIdentity, bool value);
    }
}

using System.Collections.Generic;
using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Client.Presentation.Data.Parameters
{
    /// <summary>
    /// <see cref="IParameterSetControllerLinkCollection"/>: a source parameter set and the sets whose values are read at
    /// the source's sample times.
    /// </summary>
    public sealed class ParameterSetControllerLinkCollection : IParameterSetControllerLinkCollection
    {
        private readonly List<IParameterSetController> linkedItems = new List<IParameterSetController>();

        public ParameterSetControllerLinkCollection(IParameterSetController source)
        {
            Source = source;
        }

        public IParameterSetController Source { get; }

        public IReadOnlyList<IParameterSetController> LinkedItems => linkedItems;

        public void AddLinkedItem(IParameterSetController parameterSetController)
        {
            if (!linkedItems.Contains(parameterSetController))
            {
                linkedItems.Add(parameterSetController);
            }
        }
    }
}

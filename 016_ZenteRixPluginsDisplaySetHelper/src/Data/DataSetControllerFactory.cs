/*
 * Creates data-set controllers, passing each one the logger given at construction and the display
 * model given to Create; each call returns a new, independent controller.
 */
namespace ZenteRix.Plugins.DisplaySetHelper.Data
{
    using System.Diagnostics.CodeAnalysis;
    using JetBrains.Annotations;
    using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
    using ZenteRix.Api.Core.Diagnostics;
    using ZenteRix.Plugins.DisplaySetHelper.Interfaces;

    [ExcludeFromCodeCoverage]
    public sealed class DataSetControllerFactory : IDataSetControllerFactory
    {
        private readonly ILogger logger;

        public DataSetControllerFactory(ILogger logger)
        {
            this.logger = logger;
        }

        public IDataSetController Create([NotNull] IDisplayModel displayModel)
        {
            return new DataSetController(logger, displayModel);
        }
    }
}

/*
 * Queues the persistence of error definitions on a background processor resolved for the session's
 * context key, instead of writing them on the calling thread. Each add or remove becomes a
 * BackgroundAction of type ErrorDefinitions that is tagged with a session key. When the action
 * runs, it fetches an error definition data access object for the session context and performs the
 * write or the delete. Exceptions raised while persisting surface in the background processor, not
 * in the caller.
 */
namespace PRIDETIX.SqlRace.Domain.Repositories.Errors
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
    using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;

    internal class ErrorDefinitionRepository : IErrorDefinitionRepository
    {
        private readonly IBackgroundProcessor backgroundProcessor;

        public ErrorDefinitionRepository(SessionContext sessionContext)
        {
            this.SessionContext = sessionContext;
            // The processor is looked up once, at construction, so every action queued by this
            // instance goes to the same processor.
            this.backgroundProcessor = ServiceLocator.GetInstance<IBackgroundProcessor>(this.SessionContext.GetContextKey());
        }

        private SessionContext SessionContext { get; set; }

        public void Add(IEnumerable<ErrorDefinition> errorDefinitions)
        {
            // Count() enumerates the whole sequence once. A null or empty input queues nothing.
            if (errorDefinitions == null || errorDefinitions.Count() == 0)
            {
                return;
            }

            this.backgroundProcessor.AddActionToProcess(
                new BackgroundAction(
                    () =>
                        {
                            // The lambda captures the sequence itself, so a lazy sequence is
                            // enumerated again when the action runs and reflects the source at
                            // that time.
                            this.PersistItems(errorDefinitions);
                        },
                    BackgroundActionType.ErrorDefinitions,
                    errorDefinitions.First().SessionKey));
        }

        private void PersistItems(IEnumerable<ErrorDefinition> errorDefinitions)
        {
            var dataAccess = DataAccessFactory.GetInstance<IErrorDefinitionDal>(this.SessionContext);
            dataAccess.Add(errorDefinitions);
        }

        public void Add(ErrorDefinition item)
        {
            this.backgroundProcessor.AddActionToProcess(
                new BackgroundAction(
                () =>
                {
                    this.PersistItem(item);
                },
                BackgroundActionType.ErrorDefinitions, item.SessionKey));
        }

        private void PersistItem(ErrorDefinition item)
        {
            var dataAccess = DataAccessFactory.GetInstance<IErrorDefinitionDal>(this.SessionContext);
            dataAccess.Add(item);
        }

        /// <summary>
        /// Removal is queued on the background processor, so it runs after any Add for the same
        /// item that was queued earlier.
        /// </summary>
        public void Remove(ErrorDefinition item)
        {
            this.backgroundProcessor.AddActionToProcess(
                new BackgroundAction(
                () =>
                {
                    // A new data access object is obtained each time the action runs, not when the
                    // removal is queued.
                    var dataAccess = DataAccessFactory.GetInstance<IErrorDefinitionDal>(this.SessionContext);

                    dataAccess.Delete(item);
                },
                BackgroundActionType.ErrorDefinitions, item.SessionKey));
        }

        public void Remove(List<ErrorDefinition> items)
        {
            // Each item is queued for deletion with its own call; a failure in one deletion does
            // not undo the earlier deletions.
            foreach (var item in items)
            {
                this.Remove(item);
            }
        }
    }
}

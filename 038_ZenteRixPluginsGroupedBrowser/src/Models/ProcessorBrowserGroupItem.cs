/*
 * Browser item for a processor reference, identified by the processor's name and carrying its
 * argument count, which is fixed at construction.
 */
using ZenteRix.Api.Data.Functions;
using ZenteRix.Plugins.GroupedBrowser.Interfaces;

namespace ZenteRix.Plugins.GroupedBrowser.Models
{
    internal sealed class ProcessorBrowserGroupItem : BrowserGroupItem, IProcessorBrowserGroupItem
    {
        public ProcessorBrowserGroupItem(IProcessorReference processorReference)
        {
            Description = processorReference.Description;
            Identifier = processorReference.Name;
            Name = processorReference.Name;

            ArgumentCount = processorReference.ArgumentCount;
        }

        #region IProcessorBrowserGroupItem Members

        public int ArgumentCount { get; }

        #endregion
    }
}

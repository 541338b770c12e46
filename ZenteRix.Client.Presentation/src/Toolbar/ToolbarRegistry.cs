using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Toolbar;

namespace ZenteRix.Client.Presentation.Toolbar
{
    /// <summary>
    /// <see cref="IToolbarRegistry"/>: a button joins the toolbar of its category, which is created with the
    /// category's first button.
    /// </summary>
    public sealed class ToolbarRegistry : IToolbarRegistry
    {
        private readonly object sync = new object();
        private readonly List<ToolbarContainerViewModel> toolbars = new List<ToolbarContainerViewModel>();

        public void Register(Guid identifier, ICommand command, Uri smallIcon, string toolTipText = null)
        {
            // The identifier's text becomes both category and button text, so each such button
            // gets its own toolbar.
            Register(identifier, command, smallIcon, identifier.ToString(), identifier.ToString(), toolTipText);
        }

        public void Register(Guid identifier, ICommand command, Uri smallIcon, string toolbarCategory, string relativeCommandText, string tooltip = null)
        {
            lock (sync)
            {
                // Categories match by exact, case-sensitive name. Toolbars keep the order in which
                // their first button was registered.
                var toolbar = toolbars.FirstOrDefault(t => t.Name == toolbarCategory);
                if (toolbar == null)
                {
                    toolbar = new ToolbarContainerViewModel(toolbarCategory);
                    toolbars.Add(toolbar);
                }

                // Identifiers are not checked, so registering the same one again adds a second
                // button.
                toolbar.Items.Add(new ToolbarItemViewModel(identifier, command, smallIcon, relativeCommandText, tooltip));
            }
        }

        public IEnumerable<IToolbarContainerViewModel> RetrieveAll()
        {
            lock (sync)
            {
                // A copy is taken under the lock so callers can enumerate it while registrations
                // continue. The toolbar objects themselves are shared.
                return toolbars.ToList();
            }
        }
    }
}

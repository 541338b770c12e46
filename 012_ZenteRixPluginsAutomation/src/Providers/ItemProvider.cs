/*
 * Abstract base for simple UI Automation providers. A property request is answered first from a
 * per-instance table filled by AddAutomationProperty, then the Name property falls back to
 * GetName, and anything else returns null. Subclasses supply the name and window handle through
 * the two virtual hooks; with the defaults the name is empty and no host provider is reported.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation.Provider;

namespace ZenteRix.Plugins.Automation.Providers
{
    [ComVisible(true)]
    public abstract class ItemProvider : IRawElementProviderSimple
    {
        public IRawElementProviderSimple HostRawElementProvider
        {
            get
            {
                var hwnd = GetWindowHandle();

                // HostProviderFromHandle is only called for a nonzero handle, so with the default
                // GetWindowHandle the host is null.
                return hwnd != IntPtr.Zero ? AutomationInteropProvider.HostProviderFromHandle(hwnd) : null;
            }
        }

        public virtual ProviderOptions ProviderOptions => ProviderOptions.ServerSideProvider;

        public virtual object GetPatternProvider(int patternId)
        {
            return null;
        }

        /// <summary>
        /// Because the table is checked first, an explicitly added Name property overrides GetName.
        /// </summary>
        public virtual object GetPropertyValue(int propertyId)
        {
            // return any specifically specified automation properties
            if (automationProperties.ContainsKey(propertyId))
                return automationProperties[propertyId];

            // return the name property appropriately
            if (propertyId == System.Windows.Automation.AutomationElementIdentifiers.NameProperty.Id)
                return GetName();

            return null;
        }

        protected void AddAutomationProperty(int propertyId, object value)
        {
            // Dictionary.Add throws ArgumentException for a duplicate key, so each property id can
            // be set only once per instance.
            automationProperties.Add(propertyId, value);
        }

        protected virtual string GetName()
        {
            return string.Empty;
        }

        protected virtual IntPtr GetWindowHandle()
        {
            return IntPtr.Zero;
        }

        #region Member Variables
        private readonly IDictionary<int, object> automationProperties = new Dictionary<int, object>();
        #endregion Member Variables
    }
}

/*
 * Resolves the target paths of shortcut files through a COM shell object, which the constructor
 * creates once from the CLSID stored in WindowsScriptHostGuid. The object is kept for the helper's
 * lifetime and released during managed disposal. Failures at creation and at resolution are logged
 * instead of thrown.
 */
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using System;
using System.Diagnostics.CodeAnalysis;
using ZenteRix.Api;

namespace ZenteRix.Plugins.SessionBrowser.Utilities
{
    using ZenteRix.Api.Core.System;

    [ExcludeFromCodeCoverage]
    internal sealed class ShortcutHelper : DisposableBase, IShortcutHelper
    {
        private static readonly Guid WindowsScriptHostGuid = new Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8");

        private readonly IFileSystemProvider fileSystemProvider;
        private readonly ILogger logger;
        private readonly dynamic shellObject;

        public ShortcutHelper(ILogger logger,
            IFileSystemProvider fileSystemProvider)
        {
            this.logger = logger;
            this.fileSystemProvider = fileSystemProvider;

            // If the CLSID cannot be resolved or activated, the error is logged and shellObject
            // stays null, but construction still succeeds.
            try
            {
                Type t = Type.GetTypeFromCLSID(WindowsScriptHostGuid);
                this.shellObject = Activator.CreateInstance(t);
            }
            catch (Exception e)
            {
                this.logger.Error("Error resolving CLSID for Windows Script Host", e);
            }
        }

        public string ResolveShortcut(string path)
        {
            // A missing file yields an empty string, which callers can tell apart from the null
            // returned when resolution throws.
            if (!this.fileSystemProvider.FileExists(path))
            {
                return string.Empty;
            }

            // With a null shellObject, the dynamic call throws here as well, so that case also
            // reaches the catch and returns null.
            try
            {
                dynamic shortcut = this.shellObject.CreateShortcut(path);
                return shortcut.TargetPath;
            }
            catch (Exception e)
            {
                this.logger.Error("Error parsing shortcut with Windows Script Host", e);
            }

            return null;
        }

        protected override void OnDisposeManagedResources()
        {
            // Skipped when creation failed in the constructor. FinalReleaseComObject drops every
            // runtime reference to the COM object at once.
            if (this.shellObject != null)
            {
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(this.shellObject);
            }
        }
    }
}

/*
 * Turns the Silent property of the browser object behind a WPF WebBrowser on or off. The loaded
 * document is cast to a COM service provider, that provider is queried for the browser application
 * service, and the property is then set by late-bound dispatch. Nothing happens when the browser
 * is null or its Document does not expose the interface, for example before any document has
 * loaded.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace ZenteRix.Plugins.WebBrowser.Helpers
{
    class SetSilentMode
    {
        [ComImport(), Guid("6D5140C1-7436-11CE-8034-00AA006009FA"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IOleServiceProvider
        {
            /// <summary>
            /// PreserveSig makes the HRESULT come back as a return value instead of an exception;
            /// the caller ignores it and relies on ppvObject staying null on failure.
            /// </summary>
            [PreserveSig]
            int QueryService(
                [In] ref Guid guidService,
                [In] ref Guid riid,
                [MarshalAs(UnmanagedType.IDispatch)] out object ppvObject);
        }

        internal static void SetBrowserSilentMode(System.Windows.Controls.WebBrowser browser, bool silent)
        {
            if (browser == null)
            {
                return;
            }
            IOleServiceProvider cps = browser.Document as IOleServiceProvider;
            if (cps != null)
            {
                Guid SID_SWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");
                Guid IID_IWebBrowser2 = new Guid("D30C1661-CDAF-11d0-8A3E-00C04FC9E26E");
                object webBrowser;
                cps.QueryService(ref SID_SWebBrowserApp, ref IID_IWebBrowser2, out webBrowser);
                if (webBrowser != null)
                {
                    // PutDispProperty makes reflection set the property through IDispatch on the
                    // COM object.
                    webBrowser.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.PutDispProperty, null, webBrowser, new object[] { silent });
                }
            }
        }
    }
}

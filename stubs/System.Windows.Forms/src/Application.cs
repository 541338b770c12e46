// Stand-in for System.Windows.Forms.Application (Windows Forms runs on Windows only): the product name, as Windows Forms reads it.
using System.Reflection;

namespace System.Windows.Forms
{
    public static class Application
    {
        /// <summary>
        /// The entry assembly's product attribute, else its name.
        /// </summary>
        public static string ProductName
        {
            get
            {
                var entryAssembly = Assembly.GetEntryAssembly();
                var product = entryAssembly?.GetCustomAttribute<AssemblyProductAttribute>()?.Product;
                return string.IsNullOrEmpty(product) ? entryAssembly?.GetName().Name ?? string.Empty : product;
            }
        }
    }
}

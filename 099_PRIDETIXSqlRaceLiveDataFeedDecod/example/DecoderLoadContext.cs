namespace PRIDETIX.SqlRace.LiveDataFeedDecoder.Example
{
    using System;
    using System.Reflection;
    using System.Runtime.Loader;
    using PRIDETIX_OCS_GENERIC_DECODE_INTERFACE;

    /// <summary>
    /// Loads a decoder as a host program of its own would: the decoder, its live sessions and SQL
    /// Race in a load context of their own (the decoder keeps its sessions in static state), with
    /// only the interop interfaces shared with this program.
    /// </summary>
    internal class DecoderLoadContext : AssemblyLoadContext
    {
        private readonly AssemblyDependencyResolver resolver = new AssemblyDependencyResolver(typeof(DecoderLoadContext).Assembly.Location);

        private DecoderLoadContext(string name)
            : base(name)
        {
        }

        public static IDecodeInterface CreateDecoder(string name)
        {
            var assembly = new DecoderLoadContext(name).LoadFromAssemblyName(new AssemblyName("PRIDETIX.SqlRace.LiveDataFeedDecoder"));
            return (IDecodeInterface)Activator.CreateInstance(assembly.GetType("PRIDETIX.SqlRace.LiveDataFeedDecoder.Decoder"));
        }

        protected override Assembly Load(AssemblyName assemblyName)
        {
            if (assemblyName.Name.StartsWith("PRIDETIX_OCS_GENERIC_", StringComparison.Ordinal))
            {
                return null;
            }

            var path = resolver.ResolveAssemblyToPath(assemblyName);
            return path == null ? null : LoadFromAssemblyPath(path);
        }

        protected override IntPtr LoadUnmanagedDll(string unmanagedDllName)
        {
            var path = resolver.ResolveUnmanagedDllToPath(unmanagedDllName);
            return path == null ? IntPtr.Zero : LoadUnmanagedDllFromPath(path);
        }
    }
}

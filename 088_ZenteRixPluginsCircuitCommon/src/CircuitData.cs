/*
 * Wraps a Circuit with its source file, a format label and a timestamp, and offers a shared Auto
 * placeholder. DisplayName combines name, type and time, and it is the text used when matching a
 * circuit by hand.
 */
using System;
using ZenteRix.Api;
using ZenteRix.Api.Properties;

namespace ZenteRix.Plugins.Circuit.Common
{
    public class CircuitData : ICloneable
    {
        private readonly IFileSystemProvider fileSystemProvider;
        /// <summary>
        /// Built once by the private constructor, with IsAuto true, an empty File and no provider,
        /// so Type stays null.
        /// </summary>
        public static readonly CircuitData Auto = new CircuitData();

        private CircuitData()
        {
            Circuit = new Circuit
            {
                Name = Resources.CircuitNameAuto
            };
            File = "";
            IsAuto = true;
            TimeStamp = DateTime.Now;
        }

        public CircuitData(IFileSystemProvider fileSystemProvider, string path, Circuit circuit)
        {
            this.fileSystemProvider = fileSystemProvider;
            File = path;
            Circuit = circuit;
            // Without a provider, Type stays null and TimeStamp keeps DateTime's default.
            if (this.fileSystemProvider != null)
            {
                Type = CircuitConstants.IsLegacyFileFormat(fileSystemProvider, this) ? "A9" : "A10";
                try
                {
                    TimeStamp = fileSystemProvider.GetFileLastWriteTime(path);
                }
                catch
                {
                    // An unreadable file still gets a time, the moment of construction.
                    TimeStamp = DateTime.Now;
                }
            }
        }

        public Circuit Circuit { get; }
        /// <summary>
        /// For example, Name Ring and Type A10 give Ring (A10, &lt;time&gt;); auto or file-less
        /// data shows the name of Auto's circuit.
        /// </summary>
        public string DisplayName => IsAuto || string.IsNullOrEmpty(File) ? Auto.Name : $"{Name} ({Type}, {TimeStamp})";
        public string File { get; }
        public bool IsAuto { get; private set; }
        public string Name => Circuit?.Name ?? string.Empty;
        public DateTime TimeStamp { get; private set; }
        public string Type { get; }

        public object Clone()
        {
            // The constructor works out Type again and rereads the time; the initializer then
            // restores IsAuto and TimeStamp from the source.
            return new CircuitData(fileSystemProvider, File, (Circuit)Circuit.Clone())
            {
                IsAuto = IsAuto,
                TimeStamp = TimeStamp
            };
        }

        public override string ToString()
        {
            return !IsAuto ? DisplayName : Resources.CircuitNameAuto;
        }
    }
}

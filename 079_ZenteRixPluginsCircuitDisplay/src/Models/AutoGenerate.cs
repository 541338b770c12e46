/*
 * Holds the data types for the circuit display: settings for auto-generating a circuit, a mutable
 * per-point record, a type converter for circuit file names, a property wrapper and two immutable
 * offset pairs. CircuitProperties is the only type with behaviour beyond storage: it keeps a local
 * CommonCircuitProperties model and mirrors selected writes to another ICircuitProperties
 * instance. Its Model field must be assigned after construction and before use, because every
 * getter and many setters dereference it. The converter and the structs hold no shared state.
 */
using System;
using System.Windows;

using ZenteRix.Plugins.Circuit.Common;
using ZenteRix.Plugins.CircuitDisplay.Controllers;
using ZenteRix.Plugins.CircuitDisplay.Interfaces;
using ZenteRix.Plugins.CircuitDisplay.Properties;
using ZenteRix.Plugins.CircuitDisplay.ViewModels;


namespace ZenteRix.Plugins.CircuitDisplay.Models
{
    /// <summary>
    /// Settings for generating a circuit from one lap of one composite session container, with
    /// parameter identifiers for distance, speed, lateral g and GPS position.
    /// </summary>
    public class AutoGenerate
    {
        public string DistanceParameterIdentifier { get; set; }
        public double Gain { get; set; }
        public string GpsLatParameterIdentifier { get; set; }
        public string GpsLongParameterIdentifier { get; set; }
        public string LatGParameterIdentifier { get; set; }
        public int LapNumber { get; set; }
        public double Offset { get; set; }
        public string CompositeSessionContainerKey { get; set; }
        public string SpeedParameterIdentifier { get; set; }
    }

    /// <summary>
    /// Mutable per-point record made only of auto-properties with no validation. A new instance
    /// starts with every number at zero and IsSegmentStart false.
    /// </summary>
    class AutoGeneratePoint
    {
        public double DistanceFromStart { get; set; }
        public double DistanceFromTrigger { get; set; }
        public double GLat { get; set; }
        public bool IsSegmentStart { get; set; }
        public double Rad { get; set; }
        public int Segment { get; set; }

        public double Speed { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    /// <summary>
    /// Type converter that shows a CircuitData as its File string. Converting from a string does
    /// not build a CircuitData; it hands the input back unchanged.
    /// </summary>
    public sealed class CircuitFileNameConverter : System.ComponentModel.TypeConverter
    {
        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof( string );
        }

        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // Any other case, such as a non-string target or a value that is null or not
            // CircuitData, returns string.Empty rather than null.
            if (destinationType == typeof(string) && value is CircuitData data)
                return data.File;

            return string.Empty;
        }

        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof( string );
        }

        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // The value is returned as given, so the caller receives the string itself and no
            // circuit lookup happens.
            return value;
        }
    }

    /// <summary>
    /// Adapter over a wrapped ICircuitProperties that keeps a local model. Readable members are
    /// served from Model. Write-through setters update Model and then forward the value, and
    /// write-only members forward only.
    /// </summary>
    internal sealed class CircuitProperties : ICircuitProperties
    {
        /// <summary>
        /// Receives every forwarded value. It is set once by the constructor and never replaced.
        /// </summary>
        private readonly ICircuitProperties properties;

        /// <summary>
        /// Not set by the constructor. It must be assigned before any getter or Model-backed setter
        /// runs, or a NullReferenceException follows.
        /// </summary>
        public CommonCircuitProperties Model;

        public CircuitProperties(ICircuitProperties properties)
        {
            this.properties = properties;
        }

        /// <summary>
        /// This member and CircuitRotationAngle, Parameters, SectorsVisible, SegmentsVisible and
        /// UseGlobalCircuitDefinition change only Model. The wrapped instance never sees them.
        /// </summary>
        public Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions.AutoDataRefreshRatesHz AutoDataRefreshRateHz { get => Model.AutoDataRefreshRateHz; set => Model.AutoDataRefreshRateHz = value; }

        /// <summary>
        /// Model is written before the value is forwarded, so if the forwarded setter throws, Model
        /// already holds the new value.
        /// </summary>
        public CircuitData CircuitData { get => Model.CircuitData; set { Model.CircuitData = value; properties.CircuitData = value; } }

        public string CircuitFile { get => Model.CircuitFile; set { Model.CircuitFile = value; properties.CircuitFile = value; } }

        public double CircuitRotationAngle { get => Model.CircuitRotationAngle; set => Model.CircuitRotationAngle = value; }

        public CircuitViewModel CircuitViewModel { get => Model.CircuitViewModel; set { Model.CircuitViewModel = value; properties.CircuitViewModel = value; }  }

        public Platform.Presentation.Wpf.Interfaces.Dialogs.IColorBarControlViewModel ColorBarControlViewModel { get => Model.ColorBarControlViewModel; set { Model.ColorBarControlViewModel = value; properties.ColorBarControlViewModel = value; } }

        /// <summary>
        /// Write-only members such as this one pass straight to the wrapped instance with no local
        /// copy, so they cannot be read back through this class.
        /// </summary>
        public string DistanceValue { set => properties.DistanceValue = value; }

        public bool DistanceVisible { set => properties.DistanceVisible = value; }

        public bool IsAuto { get => Model.IsAuto; set { Model.IsAuto = value; properties.IsAuto = value; } }

        public bool IsLive { set => properties.IsLive = value; }

        public Api.DeferredNotificationObservableCollection<ParameterViewModel> Parameters { get => Model.Parameters; set => Model.Parameters = value; }

        public string ParameterValue { set => properties.ParameterValue = value; }

        public SectorsViewModel SectorsViewModel { get => Model.SectorsViewModel; set { Model.SectorsViewModel = value; properties.SectorsViewModel = value; } }

        public bool SectorsVisible { get => Model.SectorsVisible; set => Model.SectorsVisible = value; }

        public SegmentsViewModel SegmentsViewModel { get => Model.SegmentsViewModel; set { Model.SegmentsViewModel = value; properties.SegmentsViewModel = value; } }

        public bool SegmentsVisible { get => Model.SegmentsVisible; set => Model.SegmentsVisible = value; }

        public string SelectedColorBarName { get => Model.SelectedColorBarName; set { Model.SelectedColorBarName = value; properties.SelectedColorBarName = value; } }

        public Size Size { set => properties.Size = value; }

        public bool UseGlobalCircuitDefinition { get => Model.UseGlobalCircuitDefinition; set => Model.UseGlobalCircuitDefinition = value; }

        public Api.AxisMapping.IXAxisMappingInstance XAxisMappingInstance { get => Model.XAxisMappingInstance; set { Model.XAxisMappingInstance = value; properties.XAxisMappingInstance = value; } }

        public string XAxisMappingInstanceErrorText { set => properties.XAxisMappingInstanceErrorText = value; }

        /// <summary>
        /// Unlike the write-only XAxisMappingInstanceErrorText, this flag is both kept in Model and
        /// forwarded.
        /// </summary>
        public bool XAxisMappingInstanceErrorVisible { get => Model.XAxisMappingInstanceErrorVisible; set { Model.XAxisMappingInstanceErrorVisible = value; properties.XAxisMappingInstanceErrorVisible = value; } }
    }

    /// <summary>
    /// Immutable pair of a gradient-style offset and a WPF color, set only through the constructor.
    /// A default instance has offset 0 and an all-zero, fully transparent color.
    /// </summary>
    public struct OffsetColor
    {
        public OffsetColor(double offset, System.Windows.Media.Color color)
        {
            Color = color;
            Offset = offset;
        }

        public double Offset { get; }

        public System.Windows.Media.Color Color { get; }
    }

    /// <summary>
    /// Immutable pair of an offset and an integer index, set only through the constructor. A
    /// default instance has offset 0 and index 0.
    /// </summary>
    struct OffsetIndex
    {
        public double Offset { get; }

        public int Index { get; }

        public OffsetIndex(double offset, int index)
        {
            Offset = offset;

            Index = index;
        }
    }
}

/*
 * Stores and retrieves the Circuit Display plugin's settings, and is exported as a single shared
 * service. Most settings are read from and written to the configuration service under the
 * "Plugins" section and the plugin's key, and each getter falls back to a fixed value when the
 * read fails. The car speed and gLat parameter names are kept on the current workbook instead, so
 * they follow whichever workbook is open. The constructor stores its three dependencies and then
 * registers default values, after first copying any circuits location from the general workbook
 * configuration into the plugin's own section. Setters write straight through without checking or
 * caching.
 */
using System.ComponentModel.Composition;
using System.IO;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Api.Services;
using ZenteRix.Plugins.CircuitDisplay.Interfaces;
using ZenteRix.Plugins.CircuitDisplay.Models;
using ZenteRix.Platform.Properties;

namespace ZenteRix.Plugins.CircuitDisplay.Services
{
  [Export(typeof(ICircuitConfigurationService))]
  [ExportMetadata(Metadata.Type, ServiceType.Singleton)]
  [ExportMetadata(Metadata.ClassPath, Metadata.ThisClassPath)]
  internal sealed class CircuitConfigurationService : ICircuitConfigurationService
  {
    /// <summary>
    /// Relative folder that GetDefaultCircuitsLocation joins to the environment's root folder to
    /// form the registered default circuits path.
    /// </summary>
    private const string Atlas10DefaultCircuitLocation = "ATLAS 10\\Circuits";
    /// <summary>
    /// Fallbacks used when a setting can't be read; the EOS default is the same channel name as the
    /// car speed default.
    /// </summary>
    private const string DefaultCircuitLocationParameter = "NEventLocation";
    private const string DefaultCarSpeedParameter = "vCar:Chassis";
    private const string DefaultEosParameter = "vCar:Chassis";
    private const string DefaultGLatParameter = "gLat:Chassis";
    private const string DefaultGlobalCircuitDefinition = "Auto";
    private readonly IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;
    private readonly IConfigurationService configurationService;
    private readonly IWorkbookService workbookService;

    /// <summary>
    /// Creates a new instance of <see cref="CircuitConfigurationService"/>.
    /// </summary>
    /// <param name="configurationService">A reference to the configuration service.</param>
    /// <param name="atlasEnvironmentInfoProvider">A reference to the atlas environment info provider.</param>
    /// <param name="workbookService">A reference to the workbook service.</param>
    [ImportingConstructor]
    public CircuitConfigurationService(IConfigurationService configurationService, IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider, IWorkbookService workbookService)
    {
      // All three fields must be assigned before RegisterDefaultCircuitsPath runs, because it
      // reads and writes through configurationService and builds the default path from
      // atlasEnvironmentInfoProvider.
      this.configurationService = configurationService;
      this.workbookService = workbookService;
      this.atlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;

      // Configure default properties.
      this.RegisterDefaultCircuitsPath();
    }

    public string GetCarSpeedParameter()
    {
      // Three cases fall back to the default: no workbook is open, the workbook has no
      // "CarSpeedParameter" entry, or the entry is null or empty; only a non-empty stored name is
      // returned.
      if(this.workbookService.CurrentWorkbook == null)
      {
        return DefaultCarSpeedParameter;
      }
      if(!this.workbookService.CurrentWorkbook.TryGetValue("CarSpeedParameter", out string carSpeedParameter))
      {
        return DefaultCarSpeedParameter;
      }
      if (!string.IsNullOrEmpty(carSpeedParameter))
      {
        return carSpeedParameter;
      }
      return DefaultCarSpeedParameter;
    }

    public string GetEosParameter()
    {
      // Unlike the workbook-backed getters, a value that was read successfully is returned as it
      // is, even when it is empty.
      if(!this.configurationService.TryGetStringValue("Plugins", PlatformResources.CircuitDisplay, PlatformResources.ConfigurationCircuitsEosParameter, out var eosParameter))
      {
        return DefaultEosParameter;
      }
      return eosParameter;
    }
     

    public string GetCircuitsLocationParameter()
    {
      if(!this.configurationService.TryGetStringValue("Plugins", PlatformResources.CircuitDisplay, PlatformResources.ConfigurationCircuitsLocationParameter, out var circuitLocationParameter))
      {
        return DefaultCircuitLocationParameter;
      }
      return circuitLocationParameter;
    }

    public double GetCircuitGain()
    {
      if(!this.configurationService.TryGetDoubleValue("Plugins", PlatformResources.CircuitDisplay, PlatformResources.ConfigurationCircuitsGain, out var circuitGain))
      {
        // A gain of 1 is returned when the setting can't be read, the same value
        // RegisterDefaultCircuitsPath registers for this key.
        return 1;
      }
      return circuitGain;
    }
      public double GetCircuitOffset()
    {
      if(!this.configurationService.TryGetDoubleValue("Plugins", PlatformResources.CircuitDisplay, PlatformResources.ConfigurationCircuitsOffset, out var circuitOffset))
      {
        // Falls back to 1 when the setting can't be read.
        return 1;
      }
      return circuitOffset;
    }
    public string GetCircuitsPath()
    {
      if(!this.configurationService.TryGetStringValue("Plugins", PlatformResources.CircuitDisplay, PlatformResources.ConfigurationCircuitsLocation, out var circuitPath))
      {
        // Returns an empty string rather than null when no path can be read, so callers must treat
        // an empty result as no location set.
        return string.Empty;
      }
      return circuitPath;
    }

    public int GetCircuitRotation()
    {
      if(!this.configurationService.TryGetInt32Value("Plugins", PlatformResources.CircuitDisplay, PlatformResources.ConfigurationCircuitsRotation, out var circuitRotation))
      {
        // Rotation 0 is returned when the setting can't be read, the same as the registered
        // default.
        return 0;
      }
      return circuitRotation;
    }

    public CircuitShapes GetCircuitShape()
    {
      // The shape is stored as the enum member's name (see SetCircuitShape) and matched
      // case-sensitively; a missing value or any other text, such as "open" in lower case, yields
      // Circle.
      if(this.configurationService.TryGetStringValue("Plugins", PlatformResources.CircuitDisplay, PlatformResources.ConfigurationCircuitsShape, out var circuitShapesStr))
      {
        switch(circuitShapesStr)
        {
          case "Circle":
            return CircuitShapes.Circle;
          case "FigureOfEight":
            return CircuitShapes.FigureOfEight;
          case "Open":
            return CircuitShapes.Open;
          default:
            return CircuitShapes.Circle;
        }
      }
      return CircuitShapes.Circle;
    }

    public string GetGLatParameter()
    {
      // Uses the same three fallbacks as GetCarSpeedParameter, reading the workbook's
      // "GLatParameter" entry.
      if(this.workbookService.CurrentWorkbook == null)
      {
        return DefaultGLatParameter;
      }
      if(!this.workbookService.CurrentWorkbook.TryGetValue("GLatParameter", out string glatPar))
      {
        return DefaultGLatParameter;
      }
      if (!string.IsNullOrEmpty(glatPar))
      {
        return glatPar;
      }
      return DefaultGLatParameter;
    }

    /// <inheritdoc />
    public bool GetInvertCircuit()
    {
      // Inversion defaults to true when the setting can't be read, as in the registered default.
      if(!this.configurationService.TryGetBooleanValue("Plugins", PlatformResources.CircuitDisplay, PlatformResources.ConfigurationInvertCircuit, out var invertCircuit))
      {
        return true;
      }
      return invertCircuit;
    }

    public string GetGlobalCircuitDefinition()
    {
      // Returns "Auto" when the setting can't be read; a value that is read is returned even if it
      // is empty.
      if(!this.configurationService.TryGetStringValue("Plugins", PlatformResources.CircuitDisplay, PlatformResources.ConfigurationGlobalCircuit, out var gobalCircuitDefault))
      {
        return DefaultGlobalCircuitDefinition;
      }
      return gobalCircuitDefault;
    }

    public void SetCarSpeedParameter(string carSpeedParameter)
    {
      // The value is stored on the current workbook rather than in configuration; with no workbook
      // open the null-conditional turns the call into a no-op, and the next read returns the
      // default.
      this.workbookService.CurrentWorkbook?.SetValue("CarSpeedParameter", carSpeedParameter);
    }
    public void SetCircuitsLocationParameter(string updatedCircuitLocationParameter)
    {
      // Each configuration setter passes true as the last WriteValue argument and writes the value
      // without checking it.
      this.configurationService.WriteValue("Plugins", PlatformResources.CircuitDisplay, PlatformResources.ConfigurationCircuitsLocationParameter, updatedCircuitLocationParameter, true);
    }

    public void SetCircuitGain(double gain)
    {
      this.configurationService.WriteValue("Plugins", PlatformResources.CircuitDisplay, PlatformResources.ConfigurationCircuitsGain, gain, true);
    }

    public void SetCircuitOffset(double offset)
    {
      this.configurationService.WriteValue("Plugins", PlatformResources.CircuitDisplay, PlatformResources.ConfigurationCircuitsOffset, offset, true);
    }

    public void SetCircuitRotation(int rotation)
    {
      this.configurationService.WriteValue("Plugins", PlatformResources.CircuitDisplay, PlatformResources.ConfigurationCircuitsRotation, rotation, true);
    }

    public void SetCircuitShape(CircuitShapes circuitShape)
    {
      // Written as the enum name so that the string match in GetCircuitShape turns it back into
      // the same member.
      this.configurationService.WriteValue("Plugins", PlatformResources.CircuitDisplay, PlatformResources.ConfigurationCircuitsShape, circuitShape.ToString(), true);
    }

    public void SetCircuitsPath(string updatedCircuitsPath)
    {
      this.configurationService.WriteValue("Plugins", PlatformResources.CircuitDisplay, PlatformResources.ConfigurationCircuitsLocation, updatedCircuitsPath, true);
    }

    public void SetEosParameter(string eosParameter)
    {
      this.configurationService.WriteValue("Plugins", PlatformResources.CircuitDisplay, PlatformResources.ConfigurationCircuitsEosParameter, eosParameter, true);
    }

    public void SetGLatParameter(string gLatParameter)
    {
      // Like SetCarSpeedParameter, this is ignored when no workbook is current.
      this.workbookService.CurrentWorkbook?.SetValue("GLatParameter", gLatParameter);
    }

    public void SetInvertCircuit(bool invertCircuit)
    {
      this.configurationService.WriteValue("Plugins", PlatformResources.CircuitDisplay, PlatformResources.ConfigurationInvertCircuit, invertCircuit, true);
    }

    public void SetGlobalCircuitDefinition(string updatedGlobalCircuitDefinition)
    {
      this.configurationService.WriteValue("Plugins", PlatformResources.CircuitDisplay, PlatformResources.ConfigurationGlobalCircuit, updatedGlobalCircuitDefinition, true);
    }
    
    private string GetDefaultCircuitsLocation()
    {
      // Path.Combine joins the provider's root folder with the relative circuits folder, adding a
      // separator between them where needed.
      return Path.Combine(this.atlasEnvironmentInfoProvider.DorroTorAppliedTechnologiesRootFolder, Atlas10DefaultCircuitLocation);
    }

    private void RegisterDefaultCircuitsPath()
    {
      // Copies a circuits location from the general workbook configuration into the plugin section
      // only when the plugin key can't be read and the general key can, so an existing plugin
      // value is never overwritten; this happens before any of the defaults below are registered.
      if (!configurationService.TryGetStringValue("Plugins", PlatformResources.CircuitDisplay, PlatformResources.ConfigurationCircuitsLocation, out string _) 
        && configurationService.TryGetStringValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationWorkbook, PlatformResources.ConfigurationCircuitsLocation, out string workbookCircuitLocation))
      {
        configurationService.WriteValue("Plugins", PlatformResources.CircuitDisplay, PlatformResources.ConfigurationCircuitsLocation, workbookCircuitLocation, true);
      }

      var defaultCircuitsLocation = this.GetDefaultCircuitsLocation();
      // Registers a default for each plugin setting, passing false as the last argument; the
      // defaults for location parameter, global circuit, inversion, shape, gain, rotation and EOS
      // parameter match the getters' fallbacks.
      configurationService.RegisterDefaultValue("Plugins", PlatformResources.CircuitDisplay, PlatformResources.ConfigurationCircuitsLocation, defaultCircuitsLocation, false);
      configurationService.RegisterDefaultValue("Plugins", PlatformResources.CircuitDisplay, PlatformResources.ConfigurationCircuitsLocationParameter, DefaultCircuitLocationParameter, false);
      configurationService.RegisterDefaultValue("Plugins", PlatformResources.CircuitDisplay, PlatformResources.ConfigurationGlobalCircuit, DefaultGlobalCircuitDefinition, false);
      configurationService.RegisterDefaultValue("Plugins", PlatformResources.CircuitDisplay, PlatformResources.ConfigurationInvertCircuit, true, false);
      configurationService.RegisterDefaultValue("Plugins", PlatformResources.CircuitDisplay, PlatformResources.ConfigurationCircuitsShape, CircuitShapes.Circle.ToString(), false);
      configurationService.RegisterDefaultValue("Plugins", PlatformResources.CircuitDisplay, PlatformResources.ConfigurationCircuitsGain, 1, false);
      configurationService.RegisterDefaultValue("Plugins", PlatformResources.CircuitDisplay, PlatformResources.ConfigurationCircuitsRotation, 0, false);
      configurationService.RegisterDefaultValue("Plugins", PlatformResources.CircuitDisplay, PlatformResources.ConfigurationCircuitsOffset, 0, false);
      configurationService.RegisterDefaultValue("Plugins", PlatformResources.CircuitDisplay, PlatformResources.ConfigurationCircuitsEosParameter, DefaultEosParameter, false);
    }
  }
}

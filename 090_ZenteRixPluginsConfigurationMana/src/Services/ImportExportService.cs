/*
 * Exports and imports configuration packages. A package is a zip holding Atlas10Config.xml, with
 * one XML element per profile, plus a folder of source files for each profile. Export builds a
 * staging folder beside the target zip, writes the XML from the registered settings agents
 * (merging with any existing package), adds zipped or copied source files and zips the folder.
 * Import first extracts a package into the Atlas documents root and records that location. Later
 * calls read profiles from there, give each agent its XML section and copy the chosen source files
 * to folders the agents report.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Plugins.ConfigurationManagement.Interfaces;
using ZenteRix.Platform.Presentation.Wpf.Properties;
using ZenteRix.Platform.Properties;

namespace ZenteRix.Plugins.ConfigurationManagement.Services
{
    internal class ImportExportService : IImportExportService
    {
        private readonly IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;
        private readonly IConfigurationService configurationService;
        private readonly IFileService fileService;
        private readonly IFileSystemProvider fileSystemProvider;
        private readonly ILogger logger;
        /// <summary>
        /// Kept unique by ConfigurationName through RegisterSettingsAgent. Registration order sets
        /// the order in which sections are written on export and in which agents get ApplySettings
        /// on import.
        /// </summary>
        private readonly IList<ISettingsAgent> registeredAgents = new List<ISettingsAgent>();
        private readonly ISqlRaceConfigurationService sqlRaceConfigurationService;
        /// <summary>
        /// Set only by a non-temporary ExtractConfigurationPackage and returned by
        /// GetConfigFileLocation. Import steps that read a named profile or its source files need
        /// such an extraction to have run first.
        /// </summary>
        private string lastImportedConfigPackageLocation;
        
        public ImportExportService(IFileService fileService, IConfigurationService configurationService, ISqlRaceConfigurationService sqlRaceConfigurationService, IFileSystemProvider fileSystemProvider, IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider, ILogger logger)
        {
            this.fileService = fileService;
            this.configurationService = configurationService;
            this.sqlRaceConfigurationService = sqlRaceConfigurationService;
            this.fileSystemProvider = fileSystemProvider;
            this.atlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Returns true on success. Any exception is logged and turned into false, and in that case
        /// the staging folder is left in place, because deletion happens only at the end of the try
        /// block.
        /// </summary>
        public bool ExportConfiguration(string exportFileName, string exportProfileName, bool copyFunctions, bool copyConstants, bool copyCircuits, bool copyPcuDash, bool copyBitConfig, bool copyAlarms, bool replaceProfile, IReadOnlyList<string> settingsToExclude)
        {
            try
            {
                var exportFolder = fileSystemProvider.GetDirectoryName(exportFileName);
                var configPackagePath = Path.Combine(exportFolder, "ExportConfig");

                // DeleteFolder returns false only when an existing folder cannot be removed, so
                // the loop tries new names until one is absent or can be cleared: ExportConfig,
                // then ExportConfig_1, ExportConfig_2 and so on.
                var extension = 1;
                while (!DeleteFolder(configPackagePath))
                {
                    configPackagePath = Path.Combine(exportFolder, "ExportConfig_" + extension);
                    extension++;
                }

                var exportFileNameOnly = fileSystemProvider.GetFileNameWithExtension(exportFileName);
                
                // add important folders to package
                var profileFolder = Path.Combine(configPackagePath, exportProfileName);
                // The config file must be built before the source files are copied, because when
                // the target zip already exists it is extracted into this folder, and replacing a
                // profile can also remove the old profile folder that CopySourceFiles refills.
                CreateConfigFile(exportFolder, exportFileNameOnly, exportProfileName, configPackagePath, replaceProfile,
                    settingsToExclude);
                // Source files go into a subfolder named by the profile name as passed, spaces
                // kept, while the XML element name has spaces removed. Import rebuilds the folder
                // name with PutBackSpaces.
                CopySourceFiles(copyFunctions, copyConstants, copyCircuits, copyPcuDash, copyBitConfig, copyAlarms, profileFolder);

                // Zip Configuration
                if (fileSystemProvider.FileExists(exportFileName))
                {
                    // The old zip is removed only here, after CreateConfigFile has unpacked it
                    // into staging. ZipFile.CreateFromDirectory throws if the target file already
                    // exists.
                    fileSystemProvider.DeleteFile(exportFileName);
                }
                ZipFile.CreateFromDirectory(configPackagePath, exportFileName);

                // delete folder ExportConfig
                DeleteFolder(configPackagePath);
            }
            catch (Exception ex)
            {
                logger.Error("Unable to export configuration.", ex);
                return false;
            }
            return true;
        }

        public string ExtractConfigurationPackage(string importFileBundleName, bool isTemp)
        {
            // Permanent imports use ImportConfig and temporary ones, used only to list profiles,
            // use TempImportConfig, both under the Atlas documents root. Old content is deleted
            // first because ZipFile.ExtractToDirectory throws when a file it would write already
            // exists.
            var configPackagePath = Path.Combine(atlasEnvironmentInfoProvider.MyDocumentsAtlasRootFolder, isTemp ? "TempImportConfig" : "ImportConfig");
            var extension = 1;
            while (!DeleteFolder(configPackagePath))
            {
                // When the folder cannot be deleted, the fallback names are ImportConfig1,
                // ImportConfig2 and so on, and this holds for temporary extractions too.
                configPackagePath = Path.Combine(atlasEnvironmentInfoProvider.MyDocumentsAtlasRootFolder, "ImportConfig" + extension);
                extension++;
            }

            fileSystemProvider.CreateFolder(configPackagePath);
            ZipFile.ExtractToDirectory(importFileBundleName, configPackagePath);

            // Only a permanent extraction becomes the source for later import steps; a temporary
            // one leaves the recorded location unchanged.
            if (!isTemp)
            {
                lastImportedConfigPackageLocation = configPackagePath;
            }
            return configPackagePath;
        }

        /// <summary>
        /// A null profile name returns the live settings: each agent's ExtractSettings output, with
        /// no exclusions, wrapped in a Current element that has an invariant-culture Date
        /// attribute. Any other name returns that profile's element from the last extracted
        /// package, matched case-insensitively.
        /// </summary>
        public string GetConfigurationForProfile(string selectedProfileToImport)
        {
            if (selectedProfileToImport == null)
            {
                var profileElements = new List<XElement>();
                foreach (var agent in registeredAgents)
                {
                    profileElements.Add(agent.ExtractSettings(new List<string>()));
                }

                var element = new XElement("Current", profileElements,
                    new XAttribute("Date", DateTime.Now.ToString(CultureInfo.InvariantCulture)));
                return element.ToString();
            }
            else
            {
                // Reads from the last permanent extraction, so ExtractConfigurationPackage with
                // isTemp false must have run before this call.
                var configurationFile = XDocument.Load(Path.Combine(GetConfigFileLocation(), "Atlas10Config.xml"));
                var profileElement = configurationFile.Root.Element("Profiles").Elements()
                    .FirstOrDefault(p => string.Equals(p.Name.ToString(), selectedProfileToImport, StringComparison.CurrentCultureIgnoreCase));
                return profileElement.ToString();
            }
        }

        /// <summary>
        /// Extracts to the temporary folder, reads the profile element names and deletes the folder
        /// again. Each entry has the form "Name - value", where value is the element's first
        /// attribute, which CreateConfigFile writes as Date. ProfileExists splits on " - " and
        /// relies on this format.
        /// </summary>
        public IReadOnlyList<string> GetProfilesIncludedInPackage(string existingConfigurationPath)
        {
            var tempConfigPackagePath = ExtractConfigurationPackage(existingConfigurationPath, true);
            var configurationFile = XDocument.Load(Path.Combine(tempConfigPackagePath, "Atlas10Config.xml"));
            var profileElements =
                configurationFile.Root.Element("Profiles").Elements();

            // XDocument.Load has already read the whole document into memory, so the folder can be
            // deleted before the lazy Select below runs.
            DeleteFolder(tempConfigPackagePath);

            return profileElements.Select(p => p.Name + " - " + p.FirstAttribute.Value).ToList();
        }

        /// <summary>
        /// The extraction records the package location that ImportConfiguration then reads. Every
        /// source category is imported, nothing is excluded, and existing files are replaced.
        /// </summary>
        public void ImportCompleteBundle(string bundlePath, string profileName)
        {
            ExtractConfigurationPackage(bundlePath, false);
            ImportConfiguration(profileName, true, true, true, true, true, true, new List<string>(), DuplicateFileAction.Replace);
        }

        /// <summary>
        /// The profile XML is parsed once. Each agent that has a matching child section, and whose
        /// spaced name (PutBackSpaces of ConfigurationName) is not in settingsToExclude, gets that
        /// section's child elements. Files are copied after that, because CopyImportedFiles reads
        /// the destination folders from these same agents.
        /// </summary>
        public void ImportConfiguration(string selectedProfileToImport, bool isFunctionsImportChecked, bool isConstantsImportChecked, bool isCircuitsImportChecked, bool isPcuDashImportChecked, bool isBitConfigImportChecked, bool isAlarmsImportChecked, IReadOnlyList<string> settingsToExclude, DuplicateFileAction duplicateFileAction)
        {
            var configurationInfo = GetConfigurationForProfile(selectedProfileToImport);
            var configurationData = XDocument.Parse(configurationInfo);
            foreach (var agent in registeredAgents)
            {
                if (!settingsToExclude.Contains(SettingConstants.PutBackSpaces(agent.ConfigurationName))
                    && configurationData.Root.Element(agent.ConfigurationName) != null)
                {
                    var elementsToApply = configurationData.Root.Element(agent.ConfigurationName).Elements();
                    agent.ApplySettings(elementsToApply.ToList(), settingsToExclude);
                }
            }
            CopyImportedFiles(selectedProfileToImport, isFunctionsImportChecked, isConstantsImportChecked, isCircuitsImportChecked, isPcuDashImportChecked, isBitConfigImportChecked, isAlarmsImportChecked, duplicateFileAction);
        }

        /// <summary>
        /// Checks the profile folder, whose name is restored with PutBackSpaces, for one category's
        /// artefact: a fixed zip or text file name, or for BitConfig any top-level .bcg file. An
        /// unknown category name, or a profile folder that does not exist, returns false.
        /// </summary>
        public bool IsSourceFileIncluded(string configPackageLocation, string profileName, string sourceFile)
        {
            try
            {
                switch (sourceFile)
                {
                    case "Functions":
                        return fileSystemProvider.FileExists(Path.Combine(configPackageLocation, SettingConstants.PutBackSpaces(profileName), "Functions.zip"));
                    case "Constants":
                        return fileSystemProvider.FileExists(Path.Combine(configPackageLocation, SettingConstants.PutBackSpaces(profileName), "default_constants.txt"));
                    case "Circuits":
                        return fileSystemProvider.FileExists(Path.Combine(configPackageLocation, SettingConstants.PutBackSpaces(profileName), "Circuits.zip"));
                    case "PCUDash":
                        return fileSystemProvider.FileExists(Path.Combine(configPackageLocation, SettingConstants.PutBackSpaces(profileName), "PCUDash.zip"));
                    case "BitConfig":
                        return fileSystemProvider.EnumerateFilesByExtension(Path.Combine(configPackageLocation, SettingConstants.PutBackSpaces(profileName)), SearchOption.TopDirectoryOnly, ".bcg").Any();
                    case "Alarms":
                        return fileSystemProvider.FileExists(Path.Combine(configPackageLocation, SettingConstants.PutBackSpaces(profileName), "Alarms.zip"));
                }
            }
            catch (DirectoryNotFoundException)
            {
                //if folder doesnt exist it means doesnt have the file
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns false with a null list when the package file is absent. Otherwise it compares
        /// the lower-cased part of each entry before " - " with the given name, lower-cased and
        /// with spaces removed. XML element names cannot contain spaces, so the first " - " in an
        /// entry always ends the name.
        /// </summary>
        public bool ProfileExists(string existingConfigurationFile, string profileName, out IReadOnlyList<string> existingProfiles)
        {
            if (!fileSystemProvider.FileExists(existingConfigurationFile))
            {
                existingProfiles = null;
                return false;
            }
            existingProfiles = GetProfilesIncludedInPackage(existingConfigurationFile);
            return existingProfiles.Select(p => p.Substring(0, p.IndexOf(" - ", StringComparison.Ordinal)).ToLower()).Contains(SettingConstants.RemoveSpaces(profileName.ToLower()));
        }

        /// <summary>
        /// Names are compared with ordinal string equality. A second agent with the same
        /// ConfigurationName is rejected with InvalidOperationException, and the list is left
        /// unchanged.
        /// </summary>
        public void RegisterSettingsAgent(ISettingsAgent agentToRegister)
        {
            if (this.registeredAgents.FirstOrDefault(s => s.ConfigurationName == agentToRegister.ConfigurationName) != null)
            {
                throw new InvalidOperationException("An agent with this name is already registered");
            }

            this.registeredAgents.Add(agentToRegister);
        }

        /// <summary>
        /// Handles each checked category that is present in the package, in a fixed order:
        /// Functions, Constants, Circuits, PCUDash, BitConfig, Alarms. Only IOException is caught
        /// and logged, and it skips every category after the one that failed; other exceptions
        /// reach the caller.
        /// </summary>
        private void CopyImportedFiles(string selectedProfileToImport, bool isFunctionsImportChecked, bool isConstantsImportChecked, bool isCircuitsImportChecked, bool isPcuDashImportChecked, bool isBitConfigImportChecked, bool isAlarmsImportChecked, DuplicateFileAction duplicateFileAction)
        {
            try
            {
                if (isFunctionsImportChecked && IsSourceFileIncluded(GetConfigFileLocation(), selectedProfileToImport, "Functions"))
                {
                    // Zipped categories are unpacked under Importing inside the package folder,
                    // then copied folder to folder into the destination that the agents report.
                    var sourceFolder = ExtractZipFileToFolder(GetConfigFileLocation(), selectedProfileToImport, "Functions", GetConfigFileLocation());
                    var destinationFolder = GetImportedFunctionsFolderSetting();
                    CopyImportedFiles(duplicateFileAction, sourceFolder, destinationFolder);
                }
                if (isConstantsImportChecked && IsSourceFileIncluded(GetConfigFileLocation(), selectedProfileToImport, "Constants"))
                {
                    var constantsFolder = GetImportedConstantsFolderSetting();
                    // An empty destination setting skips constants entirely.
                    if (!string.IsNullOrEmpty(constantsFolder))
                    {
                        var newConstantsFilePath = Path.Combine(constantsFolder, "default_constants.txt");
                        var originalConstantsFilePath = Path.Combine(GetConfigFileLocation(), SettingConstants.PutBackSpaces(selectedProfileToImport), "default_constants.txt");
                        if (fileSystemProvider.FileExists(newConstantsFilePath))
                        {
                            // With Replace the existing file is swapped for the imported one; any
                            // other action keeps the existing file and copies nothing.
                            if (duplicateFileAction == DuplicateFileAction.Replace)
                            {
                                fileSystemProvider.DeleteFile(newConstantsFilePath);
                                fileSystemProvider.CopyFile(originalConstantsFilePath, newConstantsFilePath);
                            }
                        }
                        else
                        {
                            fileSystemProvider.CopyFile(originalConstantsFilePath, newConstantsFilePath);
                        }
                    }
                }
                if (isCircuitsImportChecked && IsSourceFileIncluded(GetConfigFileLocation(), selectedProfileToImport, "Circuits"))
                {
                    var sourceFolder = ExtractZipFileToFolder(GetConfigFileLocation(), selectedProfileToImport, "Circuits", GetConfigFileLocation());
                    var destinationFolder = GetImportedCircuitsFolderSetting();
                    CopyImportedFiles(duplicateFileAction, sourceFolder, destinationFolder);
                }
                if (isPcuDashImportChecked && IsSourceFileIncluded(GetConfigFileLocation(), selectedProfileToImport, "PCUDash"))
                {
                    var sourceFolder = ExtractZipFileToFolder(GetConfigFileLocation(), selectedProfileToImport, "PCUDash", GetConfigFileLocation());
                    var destinationFolder = GetImportedPcuDashFolderSetting();
                    CopyImportedFiles(duplicateFileAction, sourceFolder, destinationFolder);
                }
                if (isBitConfigImportChecked && IsSourceFileIncluded(GetConfigFileLocation(), selectedProfileToImport, "BitConfig"))
                {
                    var bitConfigFolder = GetImportedBitConfigFolderSetting();
                    // The bit config setting names a file, not a folder, so each .bcg file found
                    // is copied to that exact path, and the file's parent directory is created if
                    // it is missing.
                    if (!string.IsNullOrEmpty(bitConfigFolder))
                    {
                        var matchingFiles = fileSystemProvider.EnumerateFilesByExtension(Path.Combine(GetConfigFileLocation(), SettingConstants.PutBackSpaces(selectedProfileToImport)), SearchOption.TopDirectoryOnly, ".bcg");
                        foreach (var matchingFile in matchingFiles)
                        {
                            if (fileSystemProvider.FileExists(bitConfigFolder))
                            {
                                // With Skip an existing target file is kept; with any other action
                                // it is deleted before the copy.
                                if (duplicateFileAction == DuplicateFileAction.Skip)
                                {
                                    continue;
                                }
                                fileSystemProvider.DeleteFile(bitConfigFolder);
                            }
                            var filePath = Path.GetDirectoryName(bitConfigFolder);
                            if (!Directory.Exists(filePath))
                            {
                                fileSystemProvider.CreateFolder(filePath);
                            }
                            fileSystemProvider.CopyFile(matchingFile.FullName, bitConfigFolder);
                        }
                    }
                }
                if (isAlarmsImportChecked && IsSourceFileIncluded(GetConfigFileLocation(), selectedProfileToImport, "Alarms"))
                {
                    var sourceFolder = ExtractZipFileToFolder(GetConfigFileLocation(), selectedProfileToImport, "Alarms", GetConfigFileLocation());
                    var destinationFolder = GetImportedAlarmsFolderSetting();
                    CopyImportedFiles(duplicateFileAction, sourceFolder, destinationFolder);
                }
            }
            catch (IOException ex)
            {
                logger.Error("Error occurred copying imported files.", ex);
            }
        }

        /// <summary>
        /// Does nothing when either folder is null or empty. The extracted folder under Importing
        /// is deleted only when CopyFolder reports success, so after a failed copy it stays where
        /// it is.
        /// </summary>
        private void CopyImportedFiles(DuplicateFileAction duplicateFileAction, string sourceFolder, string destinationFolder)
        {
            if (string.IsNullOrEmpty(destinationFolder) || string.IsNullOrEmpty(sourceFolder))
            {
                return;
            }
            if (fileSystemProvider.CopyFolder(sourceFolder, destinationFolder, duplicateFileAction))
            {
                DeleteFolder(sourceFolder);
            }
        }

        /// <summary>
        /// configPackagePath here is the profile subfolder inside staging. Folder-based categories
        /// are copied and zipped by CreateZipArchive, while constants and bit config are single
        /// files copied as they are. CreateFolder runs before each plain copy so that the profile
        /// folder exists even when no zip step has run.
        /// </summary>
        private void CopySourceFiles(bool copyFunctions, bool copyConstants, bool copyCircuits, bool copyPcuDash, bool copyBitConfig, bool copyAlarms, string configPackagePath)
        {
            //Functions
            if (copyFunctions)
            {
                var functionsPath = GetFunctionsFolderSetting();
                if (!string.IsNullOrEmpty(functionsPath))
                {
                    CreateZipArchive(configPackagePath, functionsPath, "Functions");
                }
            }

            //Constants
            if (copyConstants)
            {
                var constantsPath = GetConstantsFolderSetting();
                if (!string.IsNullOrEmpty(constantsPath))
                {
                    var constantsFilePath = Path.Combine(constantsPath, "default_constants.txt");
                    if (fileSystemProvider.FileExists(constantsFilePath))
                    {
                        fileSystemProvider.CreateFolder(configPackagePath);
                        fileSystemProvider.CopyFile(constantsFilePath, Path.Combine(configPackagePath, "default_constants.txt"));
                    }
                }
            }

            //Circuits
            if (copyCircuits)
            {
                var circuitsPath = GetCircuitsFolderSetting();
                if (!string.IsNullOrEmpty(circuitsPath))
                {
                    CreateZipArchive(configPackagePath, circuitsPath, "Circuits");
                }
            }

            //PCU Dash
            if (copyPcuDash)
            {
                var pcuDashPath = GetPcuDashFolderSetting();
                if (!string.IsNullOrEmpty(pcuDashPath))
                {
                    CreateZipArchive(configPackagePath, pcuDashPath, "PCUDash");
                }
            }

            //Bit Config
            if (copyBitConfig)
            {
                var bitConfigPath = GetBitConfigFolderSetting();
                // The bit display setting is a file path; the file keeps its own name inside the
                // profile folder.
                if (!string.IsNullOrEmpty(bitConfigPath) && fileSystemProvider.FileExists(bitConfigPath))
                {
                    fileSystemProvider.CreateFolder(configPackagePath);
                    fileSystemProvider.CopyFile(bitConfigPath, Path.Combine(configPackagePath,fileSystemProvider.GetFileNameWithExtension(bitConfigPath)));
                }
            }

            //Alarms
            if (copyAlarms)
            {
                var alarmsPath = GetAlarmsFolderSetting();
                if (!string.IsNullOrEmpty(alarmsPath))
                {
                    CreateZipArchive(configPackagePath, alarmsPath, "Alarms");
                }
            }
        }

        /// <summary>
        /// Builds Atlas10Config.xml in the staging folder. Agents named in settingsToExclude (in
        /// spaced form) are left out entirely, and the others receive the list to filter their own
        /// output. The new profile element is named with spaces removed and given an
        /// invariant-culture Date attribute.
        /// </summary>
        private void CreateConfigFile(string exportFolder, string exportFileName, string exportProfileName, string configPackagePath, bool replaceProfile, IReadOnlyList<string> settingsToExclude)
        {
            var exportFile = Path.Combine(exportFolder, exportFileName);
            var exportFileExists = fileSystemProvider.FileExists(exportFile);
            fileSystemProvider.CreateFolder(configPackagePath);
            var profileElements = new List<XElement>();
            foreach (var agent in registeredAgents)
            {
                if (!settingsToExclude.Contains(SettingConstants.PutBackSpaces(agent.ConfigurationName)))
                {
                    profileElements.Add(agent.ExtractSettings(settingsToExclude));
                }
            }

            var element = new XElement(SettingConstants.RemoveSpaces(exportProfileName), profileElements,
                new XAttribute("Date", DateTime.Now.ToString(CultureInfo.InvariantCulture)));

            XElement configurationElement;
            // With no existing package, the document holds only this profile.
            if (!exportFileExists)
            {
                configurationElement =
                    new XElement("Atlas10Configuration",
                        new XElement("Profiles", element));
            }
            else
            {
                // An existing package is unpacked into the staging folder; the original zip is
                // deleted by ExportConfiguration only once staging is complete, just before
                // ZipFile.CreateFromDirectory writes to the same file name.
                ZipFile.ExtractToDirectory(exportFile, configPackagePath);
                // Replacing removes the old profile's source folder, named with spaces kept, so
                // CopySourceFiles fills an empty one.
                if (replaceProfile)
                {
                    DeleteFolder(Path.Combine(configPackagePath, exportProfileName));
                }
                var configurationFile = XDocument.Load(Path.Combine(configPackagePath, "Atlas10Config.xml"));
                // When replacing, the old element with the same space-free name is dropped,
                // matched case-insensitively. Without replace, all old elements are kept as they
                // are. In both cases the new element is added last.
                var profileElements2 =
                    replaceProfile
                        ? configurationFile.Root.Element("Profiles").Elements()
                            .Where(p => !string.Equals(p.Name.ToString().ToLower(), SettingConstants.RemoveSpaces(exportProfileName).ToLower(), StringComparison.CurrentCultureIgnoreCase))
                        : configurationFile.Root.Element("Profiles").Elements();

                configurationElement =
                    new XElement("Atlas10Configuration",
                        new XElement("Profiles", profileElements2, element));
            }

            var atlas10ConfigFile = Path.Combine(configPackagePath, "Atlas10Config.xml");
            // Written as UTF-8, over the copy that was extracted from the old package.
            fileService.WriteAllText(atlas10ConfigFile, configurationElement.ToString(), System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// Copies the source folder into a subfolder named after the category, zips it to
        /// &lt;category&gt;.zip beside that subfolder and then removes the subfolder. If CopyFolder
        /// reports failure, no zip is written, and import then treats the category as absent.
        /// </summary>
        private void CreateZipArchive(string configPackagePath, string sourceFileLocation, string packageType)
        {
            var tempPackageType = Path.Combine(configPackagePath, packageType);
            var successful = fileSystemProvider.CopyFolder(sourceFileLocation, tempPackageType, DuplicateFileAction.Replace);
            if (successful)
            {
                ZipFile.CreateFromDirectory(tempPackageType, Path.Combine(configPackagePath, packageType + ".zip"));
                DeleteFolder(tempPackageType);
            }
        }

        /// <summary>
        /// Returns true when the folder is absent or was deleted, and false only when deletion
        /// threw. Callers use false to try another folder name.
        /// </summary>
        private bool DeleteFolder(string configPackagePath)
        {
            if (fileSystemProvider.FolderExists(configPackagePath))
            {
                try
                {
                    fileSystemProvider.DeleteFolder(configPackagePath);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The target is Importing/&lt;category&gt; inside destinationFolder. While that path
        /// exists, "_0" is appended, so Functions becomes Functions_0, then Functions_0_0. The zip
        /// is read from the profile folder, whose name is restored with PutBackSpaces.
        /// </summary>
        private string ExtractZipFileToFolder(string configFileLocationFolder, string selectedProfileToImport, string fileSource, string destinationFolder)
        {
            var extractFolder = Path.Combine(destinationFolder, "Importing", fileSource);
            var number = 0;
            while (fileSystemProvider.FolderExists(extractFolder))
            {
                extractFolder += "_" + number;
            }
            ZipFile.ExtractToDirectory(Path.Combine(configFileLocationFolder,SettingConstants.PutBackSpaces(selectedProfileToImport), fileSource+".zip"), extractFolder);
            return extractFolder;
        }

        /// <summary>
        /// Export source getters read the current application's settings. The boolean from
        /// TryGetStringValue is ignored and the out value is returned; callers check it with
        /// IsNullOrEmpty.
        /// </summary>
        private string GetAlarmsFolderSetting()
        {
            configurationService.TryGetStringValue("Plugins", "Alarms", "AlarmFolderLocation",
                out string alarmsSettingFromConfig);
            return alarmsSettingFromConfig;
        }

        private string GetBitConfigFolderSetting()
        {
            configurationService.TryGetStringValue("Plugins", "Bit Display", "BitConfigurationFile",
                out string bitConfigSettingFromConfig);
            return bitConfigSettingFromConfig;
        }

        private string GetCircuitsFolderSetting()
        {
            configurationService.TryGetStringValue("Plugins", PlatformResources.CircuitDisplay, PlatformResources.ConfigurationCircuitsLocation,
                out string circuitsSettingFromConfig);
            return circuitsSettingFromConfig;
        }
        
        /// <summary>
        /// Constants and functions source folders come from the SQL Race application settings, not
        /// from the plugin configuration.
        /// </summary>
        private string GetConstantsFolderSetting()
        {
            sqlRaceConfigurationService.TryGetApplicationSetting(PresentationResources.ConstantsFolderPathSetting,
                out string constantsSetting);
            return constantsSetting;
        }

        private string GetFunctionsFolderSetting()
        {
            sqlRaceConfigurationService.TryGetApplicationSetting(PresentationResources.FunctionsFolderPathSetting,
                out string functionsSetting);
            return functionsSetting;
        }

        /// <summary>
        /// Import destination getters find the agent by ConfigurationName and cast it. If no such
        /// agent is registered or the cast fails, null is passed to
        /// ConvertSpecialFolderToLocalFolder.
        /// </summary>
        private string GetImportedAlarmsFolderSetting()
        {
            var alarmFolderSettingFromImportedConfig =
                this.registeredAgents.FirstOrDefault(a => a.ConfigurationName == "Roaming_Configuration") as
                    IRoamingConfigurationAgent;
            return SettingConstants.ConvertSpecialFolderToLocalFolder(alarmFolderSettingFromImportedConfig?.AlarmsFolderSetting);
        }

        private string GetImportedBitConfigFolderSetting()
        {
            var bitConfigFolderSettingFromImportedConfig =
                this.registeredAgents.FirstOrDefault(a => a.ConfigurationName == "Roaming_Configuration") as
                    IRoamingConfigurationAgent;
            return SettingConstants.ConvertSpecialFolderToLocalFolder(bitConfigFolderSettingFromImportedConfig?.BitConfigFolderSetting);
        }

        private string GetImportedCircuitsFolderSetting()
        {
            var circuitsFolderSettingFromImportedConfig = this.registeredAgents.FirstOrDefault(a => a.ConfigurationName == "Roaming_Configuration") as IRoamingConfigurationAgent;
            return SettingConstants.ConvertSpecialFolderToLocalFolder(circuitsFolderSettingFromImportedConfig?.CircuitsFolderSetting);
        }

        /// <summary>
        /// Constants and functions destinations come from the SQL_Race_Configuration agent; the
        /// other categories come from Roaming_Configuration.
        /// </summary>
        private string GetImportedConstantsFolderSetting()
        {
            var constantsFolderSettingFromImportedConfig =
                this.registeredAgents.FirstOrDefault(a => a.ConfigurationName == "SQL_Race_Configuration") as
                    ISqlRaceConfigurationAgent;
            return SettingConstants.ConvertSpecialFolderToLocalFolder(constantsFolderSettingFromImportedConfig?.ConstantsFolderSetting);
        }

        private string GetImportedFunctionsFolderSetting()
        {
            var functionFolderSettingFromImportedConfig =
                this.registeredAgents.FirstOrDefault(a => a.ConfigurationName == "SQL_Race_Configuration") as
                    ISqlRaceConfigurationAgent;
            return SettingConstants.ConvertSpecialFolderToLocalFolder(functionFolderSettingFromImportedConfig?.FunctionsFolderSetting);
        }

        private string GetImportedPcuDashFolderSetting()
        {
            var pcuDashFolderSettingFromImportedConfig =
                this.registeredAgents.FirstOrDefault(a => a.ConfigurationName == "Roaming_Configuration") as
                    IRoamingConfigurationAgent;
            return SettingConstants.ConvertSpecialFolderToLocalFolder(pcuDashFolderSettingFromImportedConfig?.PCUDashFolderSetting);
        }

        private string GetPcuDashFolderSetting()
        {
            configurationService.TryGetStringValue("Plugins", "PCU8D Display", "RawFilesLocation",
                out string pcuDashSettingFromConfig);
            return pcuDashSettingFromConfig;
        }

        /// <summary>
        /// Null until a permanent extraction has run.
        /// </summary>
        private string GetConfigFileLocation()
        {
            return lastImportedConfigPackageLocation;
        }
    }
}

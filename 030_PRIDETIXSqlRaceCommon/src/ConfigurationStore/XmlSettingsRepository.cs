/*
 * Keeps settings groups in one XML file: a Server root holds a SettingsStore element, whose item
 * children are keyed by a name attribute. Each item holds Setting elements with name, desc,
 * readonly, value and type attributes. Every file access is wrapped in a named mutex, so
 * repositories in other processes that use a file of the same name are serialized with this one.
 * Writes rebuild a group in the loaded tree and save the whole file; reads parse each attribute
 * back according to its stored type code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace PRIDETIX.SqlRace.Common.ConfigurationStore
{
    internal class XmlSettingsRepository : ISettingsRepository, IDisposable
    {
        #region private fields

        /// <summary>
        /// The number of milliseconds WaitForFileMutex waits before throwing TimeoutException.
        /// </summary>
        private const int FileMutexTimeout = 10000;

        /// <summary>
        /// Named from the file name alone, so two repositories whose files share a name in
        /// different folders still share one mutex.
        /// </summary>
        private readonly Mutex fileMutex;
        private readonly string folderPath;
        private readonly string fileName;

        /// <summary>
        /// Makes a second Dispose call do nothing.
        /// </summary>
        private bool disposed;
        #endregion

        #region constructors

        public XmlSettingsRepository(IConfigurationContainer configurationContainer)
        {
            folderPath = configurationContainer.ConfigurationDirectoryPath;
            fileName = Path.Combine(folderPath, configurationContainer.SettingsFileName);
            // The constructor already takes the mutex, so it throws TimeoutException if another
            // holder keeps it for more than 10 seconds.
            fileMutex = new Mutex(false, "SqlRace_" + Path.GetFileName(fileName));
            CheckConfigDirectoryExists();
        }

        public XmlSettingsRepository(string folderPath, string fileName)
        {
            this.folderPath = folderPath;
            this.fileName = Path.Combine(folderPath, fileName);
            fileMutex = new Mutex(false, "SqlRace_" + Path.GetFileName(this.fileName));
            CheckConfigDirectoryExists();
        }

        #endregion

        #region destructors

        /// <summary>
        /// Runs only when Dispose was not called, since Dispose suppresses finalization.
        /// </summary>
        ~XmlSettingsRepository()
        {
            Dispose(false);
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Private Instance Methods

        private void WaitForFileMutex()
        {
            // If the lock is not taken within 10 seconds, the work is not done and a
            // TimeoutException is thrown. Callers wait before their try, so the mutex is released
            // only when it was taken.
            if (!fileMutex.WaitOne(FileMutexTimeout))
            {
                throw new TimeoutException("Timed out waiting for the settings file mutex.");
            }
        }

        private void CheckConfigDirectoryExists()
        {
            WaitForFileMutex();
            try
            {
                // The folder is created only when neither the file nor the folder exists; nothing
                // is written to the file here.
                if (!File.Exists(fileName) && !Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
            }
            finally
            {
                fileMutex.ReleaseMutex();
            }
        }

        private void SaveConfig(XElement root)
        {
            WaitForFileMutex();
            try
            {
                // Writes the whole tree, replacing the file's previous content.
                root.Save(fileName);
            }
            finally
            {
                fileMutex.ReleaseMutex();
            }
        }

        private XElement GetRoot()
        {
            WaitForFileMutex();
            try
            {
                // A missing file yields a new empty Server element, so the first write creates the
                // file with that root.
                return File.Exists(fileName) ? XElement.Load(fileName) : new XElement("Server");
            }
            finally
            {
                fileMutex.ReleaseMutex();
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            fileMutex.Dispose();
            disposed = true;
        }

        #endregion

        #region ISettingsRepository Members

        public void StoreConfiguration(string configurationIdentifier, List<Setting> settings)
        {
            // The mutex is taken here and again inside GetRoot and SaveConfig. The thread that
            // owns a Mutex may acquire it again, and each WaitOne is matched by its own
            // ReleaseMutex, so the load, change and save happen as one locked unit.
            WaitForFileMutex();
            try
            {
                // SettingsStore is parent of each "store"
                XElement root = GetRoot();
                // A file without a SettingsStore element gets one added under the root.
                XElement rootEl = root.Descendants("SettingsStore").Select(el => el).FirstOrDefault();
                if (rootEl == null)
                {
                    rootEl = new XElement("SettingsStore");
                    root.Add(rootEl);
                }

                // The search covers item elements anywhere in the tree, not just under
                // SettingsStore; the first item with a matching name is reused.
                XElement newOrUpdated =
                   root.Descendants("item").FirstOrDefault(descendant => descendant.Attribute("name").Value == configurationIdentifier);

                // Find any existing one with correct name in Item node
                if (newOrUpdated == null)
                {
                    newOrUpdated = new XElement("item", new XAttribute("name", configurationIdentifier));
                    rootEl.Add(newOrUpdated);
                }
                else
                {
                    // Clearing the old children makes the given list replace the group entirely;
                    // an empty list leaves an empty item.
                    newOrUpdated.Elements().Remove();
                }

                // The type is stored as the enum's byte value, and GetConfiguration uses it to
                // choose how to parse value.
                IEnumerable<XElement> settingsEl =
                    settings.Select(setting => new XElement("Setting",
                                                            new XAttribute("name", setting.Name),
                                                            new XAttribute("desc", setting.Description),
                                                            new XAttribute("readonly", setting.IsReadOnly),
                                                            new XAttribute("value", setting.Value),
                                                            new XAttribute("type", (byte) setting.SettingsType))).ToList();

                newOrUpdated.Add(settingsEl);
                SaveConfig(root);
            }
            finally
            {
                fileMutex.ReleaseMutex();
            }
        }

        public List<Setting> GetConfiguration(string configurationIdentifier)
        {
            WaitForFileMutex();
            try
            {
                var settingList = new List<Setting>();

                XElement root = GetRoot();

                // Without a SettingsStore element the result is empty, even if item elements exist
                // elsewhere.
                XElement rootEl = root.Descendants("SettingsStore").Select(el => el).FirstOrDefault();
                if (rootEl == null)
                {
                    return settingList;
                }

                // Every item with the matching name contributes, so duplicates append their
                // settings in document order.
                foreach (XElement item in root.Descendants("item"))
                {
                    if (item.Attribute("name") != null &&
                        item.Attribute("name").Value == configurationIdentifier)
                    {
                        foreach (XElement setting in item.Elements())
                        {
                            // A Setting that lacks an attribute, or holds text its Parse call
                            // rejects, throws out of the method; the finally block still releases
                            // the mutex.
                            string settingName = setting.Attribute("name").Value;
                            string settingDesc = setting.Attribute("desc").Value;
                            bool isReadOnly = bool.Parse(setting.Attribute("readonly").Value);
                            var settingType = (SettingsType) byte.Parse(setting.Attribute("type").Value);
                            string value = setting.Attribute("value").Value;
                            // For example, value "true" with the Bool type becomes the bool true,
                            // and value "42" with the Int type becomes the int 42.
                            switch (settingType)
                            {
                                case SettingsType.Bool:
                                    settingList.Add(new Setting(settingName, settingDesc, bool.Parse(value), isReadOnly));
                                    break;
                                case SettingsType.Byte:
                                    settingList.Add(new Setting(settingName, settingDesc, byte.Parse(value), isReadOnly));
                                    break;
                                case SettingsType.DateTime:
                                    // DateTime and double are parsed with the invariant culture,
                                    // so the file reads the same under any culture.
                                    settingList.Add(new Setting(settingName, settingDesc, DateTime.Parse(value, CultureInfo.InvariantCulture), isReadOnly));
                                    break;
                                case SettingsType.Double:
                                    settingList.Add(new Setting(settingName, settingDesc, double.Parse(value, CultureInfo.InvariantCulture), isReadOnly));
                                    break;
                                case SettingsType.Int:
                                    settingList.Add(new Setting(settingName, settingDesc, int.Parse(value), isReadOnly));
                                    break;
                                case SettingsType.Long:
                                    settingList.Add(new Setting(settingName, settingDesc, long.Parse(value), isReadOnly));
                                    break;
                                case SettingsType.String:
                                    settingList.Add(new Setting(settingName, settingDesc, value, isReadOnly));
                                    break;
                                default:
                                    // Unknown type codes are skipped; continue moves on to the
                                    // next Setting element.
                                    continue;
                            }
                        }
                    }
                }

                return settingList;
            }
            finally
            {
                fileMutex.ReleaseMutex();
            }
        }

        #endregion
    }
}

using System.Collections.Generic;
using PRIDETIX.SqlRace.Common.ConfigurationStore;
using Microsoft.Win32;
using System;

namespace PRIDETIX.SqlRace.Common.ConfigurationStore
{
	/// <summary>
	/// Represents a <see cref="ISettingsRepository"/> for storing configuration in the Windows registry.
	/// </summary>
	internal class RegistrySettingsRepository : ISettingsRepository
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RegistrySettingsRepository"/> class.
		/// </summary>
		/// <param name="configurationStoreKeyLocation">The registry key to store configuration at. This combines with the
		/// configures HKCU to identify the location of the configuration store.</param>
		public RegistrySettingsRepository(string configurationStoreKeyLocation)
		{
			ConfigurationStoreKeyLocation = configurationStoreKeyLocation;
		}

		/// <summary>
		/// Gets the key to the location of the configuration settings store. This is combined with the
		/// configured HKCU to identify the location of the configuration store.
		/// </summary>
		/// <value>The configuration store key location.</value>
		private string ConfigurationStoreKeyLocation { get; set; }

		/// <summary>
		/// Stores the configuration.
		/// </summary>
		/// <param name="configurationIdentifier">A unique id for the configuration section being stored.</param>
		/// <param name="settings">The settings to persist.</param>
		public void StoreConfiguration(string configurationIdentifier, List<Setting> settings)
		{
			// CreateSubKey opens the key if it exists and creates it if not, so the first save
			// works without any setup.
			using (var rootKey = Registry.CurrentUser.CreateSubKey(ConfigurationStoreKeyLocation))
			{
				if (rootKey != null)
				{
					// The section and per-setting subkeys are never disposed here; only the root
					// key is released by the using block.
					var configKey = rootKey.CreateSubKey(configurationIdentifier);

					if (configKey != null)
					{
						foreach (var setting in settings)
						{
							// Each setting gets its own subkey named after it, so saving again
							// overwrites values in place and keeps no duplicates.
							var settingsKey = configKey.CreateSubKey(setting.Name);
							if (settingsKey != null)
							{
								settingsKey.SetValue("name", setting.Name, RegistryValueKind.String);
								settingsKey.SetValue("desc", setting.Description, RegistryValueKind.String);
								// Every field is stored as REG_SZ, and the values are converted
								// with ToString. GetConfiguration parses that text back using the
								// type byte.
								settingsKey.SetValue("readonly", setting.IsReadOnly, RegistryValueKind.String);
								settingsKey.SetValue("type", (byte)setting.SettingsType, RegistryValueKind.String);
								// A null Value would fail here. The string overload of Setting
								// turns null strings into empty ones.
								settingsKey.SetValue("value", setting.Value, RegistryValueKind.String);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets the configuration.
		/// </summary>
		/// <param name="configurationIdentifier">The configuration identifier.</param>
		/// <returns>A <see cref="List&lt;&gt;"/> of <see cref="Setting"/> structures.</returns>
		List<Setting> ISettingsRepository.GetConfiguration(string configurationIdentifier)
		{
			var list = new List<Setting>();

			// A missing root or section key gives an empty list rather than an error.
			using (var rootKey = Registry.CurrentUser.OpenSubKey(ConfigurationStoreKeyLocation))
			{
				if (rootKey != null)
				{
					var configKey = rootKey.OpenSubKey(configurationIdentifier);

					if (configKey != null)
					{
						var settingKeyFullNames = configKey.GetSubKeyNames();

						foreach (var nameKey in settingKeyFullNames)
						{
							var settingsKey = configKey.OpenSubKey(nameKey);
							if (settingsKey != null)
							{
								var name = (string)settingsKey.GetValue("name");
								// Subkeys whose "name" value does not match the key name are
								// skipped.
								if (name == nameKey)
								{
									var desc = (string)settingsKey.GetValue("desc");
									// Malformed or missing stored text makes these Parse calls
									// throw, which aborts the whole read.
									var isReadOnly = bool.Parse((string)settingsKey.GetValue("readonly"));
									var settingsType = (SettingsType)byte.Parse((string)settingsKey.GetValue("type"));
									var value = (string)settingsKey.GetValue("value");

									switch (settingsType)
									{

										case SettingsType.Bool:
											list.Add(new Setting(name, desc, bool.Parse(value), isReadOnly));
											break;
										case SettingsType.Byte:
											list.Add(new Setting(name, desc, byte.Parse(value), isReadOnly));
											break;
										case SettingsType.DateTime:
											// DateTime and double are parsed with the current
											// culture, so values saved under a different culture
											// may fail to parse or may change meaning.
											list.Add(new Setting(name, desc, DateTime.Parse(value), isReadOnly));
											break;
										case SettingsType.Double:
											list.Add(new Setting(name, desc, double.Parse(value), isReadOnly));
											break;
										case SettingsType.Int:
											list.Add(new Setting(name, desc, int.Parse(value), isReadOnly));
											break;
										case SettingsType.Long:
											list.Add(new Setting(name, desc, long.Parse(value), isReadOnly));
											break;
										case SettingsType.String:
											list.Add(new Setting(name, desc, value, isReadOnly));
											break;
										// Type bytes outside the known enum values are dropped
										// silently.
										default:
											break;
									}
								}
							}
						}
					}
				}
			}
			return list;
		}
	}
}

/*
 * Reads and writes application configuration through ConfigurationManager. Readers look up
 * appSettings by key and return the caller's default when the key is absent. The typed readers
 * take the string from GetConfigValue and convert it; a failed conversion is logged through
 * axLogging and the default is kept. Writers open the executable's configuration, put the key in
 * place and save it; SetAppSetting and SaveOrAddAppSetting then refresh appSettings so later reads
 * in this process see the saved value. GetSettingsSetting reads the applicationSettings section
 * group instead, and its typed overloads are built on its string result.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;

namespace MelsaRia.Tools
{
    public class axConfig
    {

        public static string GetConfigValue(string strKey)
        {
            return GetConfigValue(strKey, "");
        }

        public static string GetConfigValue(string strKey, string strDefaultValue)
        {
            string strValue = strDefaultValue;
            try
            {
                strValue = ConfigurationManager.AppSettings[strKey];
            }
            catch (Exception)
            {
                // Do Not Log It
            }
            // Only a missing key (null) falls back to the default; a key present with an empty
            // value returns the empty string, and read exceptions are swallowed without logging.
            if (strValue == null)
            {
                strValue = strDefaultValue;
            }
            return strValue;
        }

        /// <summary>
        /// Like GetConfigValue, but expands to an absolute path
        /// </summary>
        /// <param name="strKey"></param>
        /// <param name="strDefaultValue"></param>
        /// <returns></returns>
        public static string GetConfigValueAsAbsolutePath(string strKey, string strDefaultValue)
        {
            string strValue = strDefaultValue;
            try
            {
                strValue = ConfigurationManager.AppSettings[strKey];
                // An empty value skips expansion, and a relative value is resolved against the
                // current working directory; if GetFullPath throws, the unexpanded value already
                // assigned is returned.
                if (!String.IsNullOrEmpty(strValue))
                {
                    strValue = System.IO.Path.GetFullPath(strValue);
                }
            }
            catch (Exception)
            {
                // Do Not Log It
            }
            // A missing key returns strDefaultValue as given, without expanding it to a full path.
            if (strValue == null)
            {
                strValue = strDefaultValue;
            }
            return strValue;
        }

        public static int GetConfigValueAsInt(string strKey, int nDefaultValue)
        {
            int nValue = nDefaultValue;
            try
            {
                string strValue = GetConfigValue(strKey);
                // Missing and empty values keep the default without logging; text such as "abc"
                // throws FormatException, which is logged and leaves nDefaultValue.
                if (!String.IsNullOrEmpty(strValue))
                {
                    nValue = Convert.ToInt32(strValue);
                }
            }
            catch (Exception ex)
            {
                axLogging.LogErrorMessage(ex);
            }
            return nValue;
        }

        public static Decimal GetConfigValueAsDecimal(string strKey, Decimal defaultValue)
        {
            Decimal value = defaultValue;
            try
            {
                string strValue = GetConfigValue(strKey);
                if (!String.IsNullOrEmpty(strValue))
                {
                    // Convert.ToDecimal parses with the current culture, so the decimal separator
                    // expected in the file follows the machine's culture settings.
                    value = Convert.ToDecimal(strValue);
                }
            }
            catch (Exception ex)
            {
                axLogging.LogErrorMessage(ex);
            }
            return value;
        }

        public static bool GetConfigValueAsBool(string strKey, bool bDefaultValue)
        {
            bool bValue = bDefaultValue;
            try
            {
                string strValue = GetConfigValue(strKey);
                if (!String.IsNullOrEmpty(strValue))
                {
                    // Convert.ToBoolean accepts "true" or "false" in any case; a value such as "1"
                    // or "yes" throws, is logged, and the default is kept.
                    bValue = Convert.ToBoolean(strValue);
                }
            }
            catch (Exception ex)
            {
                axLogging.LogErrorMessage(ex);
            }
            return bValue;
        }

        public static DateTime GetConfigValueAsDateTime(string strKey, DateTime dtDefaultValue)
        {
            DateTime dtValue = dtDefaultValue;
            try
            {
                string strValue = GetConfigValue(strKey);
                if (!String.IsNullOrEmpty(strValue))
                {
                    // Parsed with the current culture, so the expected day and month order depends
                    // on the machine's settings.
                    dtValue = Convert.ToDateTime(strValue);
                }
            }
            catch (Exception ex)
            {
                axLogging.LogErrorMessage(ex);
            }
            return dtValue;
        }

        /// <summary>
        /// strAppConfigFile is passed to OpenExeConfiguration as an executable path, and that
        /// executable's .config file is the one edited.
        /// </summary>
        public static void SaveKey(string strAppConfigFile, string strKey, string strValue)
        {
            // Get Config
            Configuration cfg = ConfigurationManager.OpenExeConfiguration(strAppConfigFile);

            // Delete
            cfg.AppSettings.Settings.Remove(strKey);

            // Reset Config Value
            cfg.AppSettings.Settings.Add(strKey, strValue);
            // Removing an absent key does nothing, so this works whether or not the key existed;
            // no section refresh follows, so ConfigurationManager.AppSettings in this process may
            // keep returning the earlier value.
            cfg.Save();
        }

        /// <summary>
        /// Same as GetConfigValue with an empty-string default.
        /// </summary>
        public static string GetAppSetting(string strAppSetting)
        {
            return GetConfigValue(strAppSetting);
        }

        public static void SetAppSetting(string strAppSetting, string value)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // Add on an existing key appends to its value with a comma, so the key is removed
            // first to replace the value.
            config.AppSettings.Settings.Remove(strAppSetting);
            config.AppSettings.Settings.Add(strAppSetting, value);
            config.Save();
            // Refreshing the section makes later reads load the saved value from the file.
            ConfigurationManager.RefreshSection(config.AppSettings.SectionInformation.Name);
        }

        /// <summary>
        /// Returns the directory of the executing assembly.
        /// </summary>
        /// <returns></returns>
        public static string GetExecutingDirectory()
        {
            // This is the folder of the assembly that contains axConfig, which can differ from the
            // host executable's folder.
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Saves a setting to the app config, adding the key if it doesn't already exist.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void SaveOrAddAppSetting(string key, string value)
        {
            try
            {
                Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

                var settings = config.AppSettings.Settings;

                // The indexer returns null for an absent key, which chooses Add; otherwise the
                // existing element's value is overwritten in place.
                if (settings[key] == null)
                {
                    settings.Add(key, value);
                }
                else
                {
                    settings[key].Value = value;
                }

                // Modified mode writes only the settings that changed.
                config.Save(ConfigurationSaveMode.Modified);

                ConfigurationManager.RefreshSection(config.AppSettings.SectionInformation.Name);
            }
            catch (ConfigurationErrorsException ex)
            {
                // Only ConfigurationErrorsException is caught and logged, with the key and value;
                // other exceptions reach the caller.
                axLogging.LogErrorMessage(string.Format("Cannot save app setting named {0} with value {1} to application configuration file. Error: {2}.", key, value, ex.ToString()));
            }
        }

        public static string GetSettingsSetting(string settingsNamespace, string setting, string defaultValue)
        {
            string strValue = defaultValue;
            try
            {
                // applicationSettings groups typed settings sections; settingsNamespace names the
                // section inside that group, and a missing group, section or setting leaves the
                // default.
                var section = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).SectionGroups["applicationSettings"];
                if (section != null)
                {
                    var settings = section.Sections[settingsNamespace] as System.Configuration.ClientSettingsSection;
                    if (settings != null)
                    {
                        var element = settings.Settings.Get(setting);
                        if (element != null)
                        {
                            // InnerText is the text inside the setting's value element.
                            strValue = element.Value.ValueXml.InnerText;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure is logged, and the default is returned.
                axLogging.LogErrorMessage("Error getting value for setting " + setting, e);
            }
            return strValue;
        }

        public static bool GetSettingsSetting(string settingsNamespace, string setting, bool defaultValue)
        {
            // The default is passed as "True" or "False", and the result is compared lower-cased
            // with "true", so a stored "1" or "yes" reads as false.
            return GetSettingsSetting(settingsNamespace, setting, defaultValue.ToString()).ToLower() == "true";
        }

        public static int GetSettingsSetting(string settingsNamespace, string setting, int defaultValue)
        {
            string strValue = GetSettingsSetting(settingsNamespace, setting, defaultValue.ToString());
            try
            {
                // A value that is not an integer, such as "12a", returns defaultValue without
                // logging.
                return Convert.ToInt32(strValue);
            }
            catch
            {
                return defaultValue;
            }
        }
    }
}

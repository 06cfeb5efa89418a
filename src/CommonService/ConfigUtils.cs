using System.Configuration;

namespace CommonService.Utils.Common
{
    public static class ConfigUtils
    {
        /// <summary>
        /// The appSettings value of the running program, or null when the key is absent.
        /// </summary>
        public static string GetConfigValue(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }
}

using System.Collections.Specialized;

namespace Minotia.Configuration
{
    /// <summary>
    /// The service's settings: the appSettings of the hosting program's configuration file
    /// (App.config). A missing key reads null. Not traced, since the tracing switches are read
    /// from here.
    /// </summary>
    public static class ConfigurationManager
    {
        public static NameValueCollection ServiceAppSettings
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings;
            }
        }
    }
}

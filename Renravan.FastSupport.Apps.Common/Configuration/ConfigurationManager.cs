/*
 * Picks one of three fixed settings objects from an application environment value and keeps it in
 * a static field that every caller of GetConfigurationSettings shares.
 * SetSettingsFromAppEnvironment must run before the first read, because the field starts out null.
 * NotSet and any value without its own case fall back to the demo settings, with a warning logged.
 */
using Renravan.FastSupport.Apps.Common.Contracts;
using Renravan.FastSupport.Apps.Common.Logging;
using System;

namespace Renravan.FastSupport.Apps.Common.Configuration
{
    /// <summary>
    /// Gets specific Configuration settings based on ApplicationEnvironment.
    /// </summary>
    public class ConfigurationManager
    {
        /// <summary>
        /// Each call to SetSettingsFromAppEnvironment replaces this with a fresh instance. Values
        /// assigned to the settable properties of the previous instance therefore do not carry
        /// over.
        /// </summary>
        private static IConfigurationSettings _Current;
        private static readonly ILogger _Logger = LogManager.GetLogger<ConfigurationManager>();

        public static IConfigurationSettings GetConfigurationSettings()
        {
            // Returns null until SetSettingsFromAppEnvironment has run once.
            return _Current;
        }

        public static void SetSettingsFromAppEnvironment(ApplicationEnvironment appEnvironment)
        {
            switch (appEnvironment)
            {
                case ApplicationEnvironment.NotSet:
                    _Logger.Warning("App environment not set. Using Demo Mode configuration settings.");
                    _Current = new DemoModeConfigurationSettings();
                    break;
                case ApplicationEnvironment.Demo:
                    _Logger.Debug("Using Demo Mode configuration settings.");
                    _Current = new DemoModeConfigurationSettings();
                    break;
                case ApplicationEnvironment.Integration:
                    _Logger.Debug("Using Integration configuration settings.");
                    _Current = new IntegrationConfigurationSettings();
                    break;
                case ApplicationEnvironment.Production:
                    _Logger.Debug("Using Producton configuration settings.");
                    _Current = new ProductionConfigurationSettings();
                    break;
                // Whitelabel is the one enum member without its own case, so it ends up here and
                // gets the demo settings.
                default:
                    _Logger.Warning("Unrecognized App Environment! Using Demo Mode configuration settings.");
                    _Current = new DemoModeConfigurationSettings();
                    break;
            }
        }
    }
}

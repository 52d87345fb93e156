/*
 * Compile-time constants shared by the plugin: the license module id for the entry-point
 * attribute, logging endpoints, and release metadata that is attached to every log event.
 */
namespace Plugin {
    public static class Consts {
        public const int PluginLicenseModuleId = 21016318;
        public const string SentryDsn = "https://SENTRY_PUBLIC_KEY@sentry.example/15";
        public const string ElkUrl = "https://elk.example";
        public const string ReleaseVersion = "10.12.47";
        public const string ReleaseType = "dev";
        public const string ProjectName = "iiko-sailplay";
        public const string SourceName = "plugin";
        public const string PluginName = "Plugin.SailPlayPlugin";
    }
}

/*
 * Starts and stops the plugin inside the iiko front host. The constructor sets up Serilog with a
 * Sentry sink and a host-log sink, initializes ViewSession, then runs SailPlay.Main, which is
 * given the subscriptions stack to fill. Dispose undoes this in reverse order and flushes the
 * logger last.
 */
using Awesome.Iiko.ViewSession;
using Plugin.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Plugin {
    [PluginLicenseModuleIdAttribute(Consts.PluginLicenseModuleId)]
    public sealed class EntryPoint : IFrontPlugin {
        /// <summary>
        /// SailPlay.Main.Run fills this stack, and popping it in Dispose releases the most recently
        /// added subscription first.
        /// </summary>
        private readonly Stack<IDisposable> subscriptions;

        public EntryPoint() {
            subscriptions = new Stack<IDisposable>();

            try {
                // The logger is set up first so that it exists before ViewSession or SailPlay code
                // writes logs; an exception here skips everything after it in the try block.
                InitializeComponents();

                ViewSession.Initialize();

                SailPlay.Main.Run(subscriptions, Consts.ProjectName, Consts.ReleaseType, Consts.ReleaseVersion);

                Serilog.Log.Warning("Start project:{ProjectName}, version:{ReleaseVersion}, env:{ReleaseType}", Consts.ProjectName, Consts.ReleaseVersion, Consts.ReleaseType);
            } catch(Exception e) {
                // Start-up failures go to the host log because Serilog may not be configured. The
                // plugin object is still created, and Dispose still releases any subscriptions
                // that were pushed.
                PluginContext.Log.Error(e.Message, e);
            }
        }

        private void InitializeComponents() {
            InitializeLogger();
            SailPlay.PluginContext.Initialize();
        }

        private static void InitializeLogger() {
            Serilog.Log.Logger = new Serilog.LoggerConfiguration()
                .Enrich.WithProperty("ProjectName", Consts.ProjectName)
                .Enrich.WithProperty("SourceName", Consts.SourceName)
                .Enrich.WithProperty("ReleaseVersion", Consts.ReleaseVersion)
                .Enrich.WithProperty("ReleaseType", Consts.ReleaseType)
                .WriteTo.Sentry(item => {
                    item.Dsn = Consts.SentryDsn;
                    item.SendDefaultPii = true;
                    item.StackTraceMode = Sentry.StackTraceMode.Enhanced;
                    item.MaxBreadcrumbs = 200;
                    item.Environment = Consts.ReleaseType;
                    item.Release = Consts.ReleaseVersion;
                    // Events at Information and above become breadcrumbs, and Warning and above
                    // are sent as Sentry events. So the start-up Warning is sent with up to 200
                    // earlier breadcrumbs.
                    item.MinimumBreadcrumbLevel = Serilog.Events.LogEventLevel.Information;
                    item.MinimumEventLevel = Serilog.Events.LogEventLevel.Warning;

                    AddIikoTags(item);
                })
                .WriteTo.IikoSink()
                .CreateLogger();
        }

        private static void AddIikoTags(Sentry.Serilog.SentrySerilogOptions item) {
            var terminal = PluginContext.Operations.GetHostTerminal();
            // If the host returns null, the ?. chain skips ToString and the tag value is null
            // instead of throwing.
            item.DefaultTags.Add("TerminalId", terminal?.Id.ToString());
            item.DefaultTags.Add("TerminalName", terminal?.Name);

            var terminalGroup = PluginContext.Operations.GetHostTerminalsGroup();
            item.DefaultTags.Add("TerminalsGroupId", terminalGroup?.Id.ToString());
            item.DefaultTags.Add("TerminalsGroupName", terminalGroup?.Name);

            var restaurant = PluginContext.Operations.GetHostRestaurant();
            item.DefaultTags.Add("RestaurantName", restaurant?.Name);
            item.DefaultTags.Add("DepartmentCode", restaurant?.DepartmentCode);
            item.DefaultTags.Add("CompanyName", restaurant?.CompanyName);
            item.DefaultTags.Add("DepartmentId", restaurant?.DepartmentId.ToString());
        }

        public void Dispose() {
            // An InvalidComObjectException is dropped without logging, other exceptions are
            // logged, and shutdown continues in both cases.
            try {
                SailPlay.Main.Stop();
            } catch(InvalidComObjectException) {
            } catch(Exception e) {
                PluginContext.Log.Error(e.Message, e);
            }

            // Each Dispose call has its own try block, so one failing subscription does not stop
            // the later ones from being disposed.
            while(subscriptions.Any()) {
                try {
                    subscriptions.Pop().Dispose();
                } catch(InvalidComObjectException) {
                } catch(Exception e) {
                    PluginContext.Log.Error(e.Message, e);
                }
            }

            try {
                ViewSession.Shutdown();
            } catch(Exception e) {
                PluginContext.Log.Error(e.Message, e);
            }

            // The logger is flushed last so that events logged during shutdown reach Sentry. The
            // final message goes straight to the host log.
            Serilog.Log.CloseAndFlush();
            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}

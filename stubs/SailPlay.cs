// Stand-in for the SailPlay integration core: it takes the host's lookups, writes its run, stop and
// release lines through the Serilog logger and registers one subscription.
using Resto.Front.Api;
using Serilog;
using System;
using System.Collections.Generic;

namespace SailPlay {
    public static class PluginContext {
        public static IOperationService Operations { get; private set; }

        public static void Initialize() {
            Operations = Resto.Front.Api.PluginContext.Operations;
        }
    }

    public static class Main {
        static string project;

        public static void Run(Stack<IDisposable> subscriptions, string projectName, string releaseType, string releaseVersion) {
            project = projectName;
            Log.Information("{ProjectName} {ReleaseVersion} ({ReleaseType}) runs on terminal {TerminalName}", projectName, releaseVersion, releaseType, PluginContext.Operations.GetHostTerminal()?.Name);
            subscriptions.Push(new Subscription());
        }

        public static void Stop() {
            Log.Information("{ProjectName} stopped", project);
        }

        sealed class Subscription : IDisposable {
            public void Dispose() {
                Log.Information("Subscription of {ProjectName} released", project);
            }
        }
    }
}

/*
 * Tests run the plug-in's EntryPoint against a RecordingLog and fixed Lookups. They check the log
 * lines written on load and unload, the release, tags, extras and breadcrumbs on events sent to
 * Sentry, that a start-up failure ends as one error line, and how IikoSink maps Serilog levels.
 * The constructor puts a fresh log and lookups into the static PluginContext before each test, so
 * each test's assertions see only its own lines.
 */
using Plugin.Extensions;
using Resto.Front.Api;
using Sentry;
using Serilog;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xunit;

namespace Plugin.Tests {
    /// <summary>
    /// The logger and PluginContext are static, so every test stays in this one class, whose tests
    /// xunit runs one after another.
    /// </summary>
    public class EntryPointTests {
        /// <summary>
        /// xunit builds a new instance for each test, so this list starts empty every time and
        /// RecordingLog appends to it.
        /// </summary>
        readonly List<string> lines = new List<string>();
        readonly Lookups lookups = new Lookups();

        public EntryPointTests() {
            PluginContext.Log = new RecordingLog(lines);
            PluginContext.Operations = lookups;
        }

        [Fact]
        public void LoadsAndUnloads() {
            var plugin = new EntryPoint();
            Assert.Equal(new[] {
                "INFO \"iiko-sailplay\" \"10.12.47\" (\"dev\") runs on terminal \"Bar 1\"",
                "WARN Start project:\"iiko-sailplay\", version:\"10.12.47\", env:\"dev\"" }, lines);
            // A non-empty LastEventId shows that loading sent at least one event to Sentry.
            Assert.NotEqual(SentryId.Empty, SentrySdk.LastEventId);

            // Clearing here leaves only the unload lines, which must come in this order: stop,
            // subscription release, then "Plugin stopped."
            lines.Clear();
            plugin.Dispose();
            Assert.Equal(new[] { "INFO \"iiko-sailplay\" stopped", "INFO Subscription of \"iiko-sailplay\" released", "INFO Plugin stopped." }, lines);
        }

        [Fact]
        public void TracksEventsWithReleaseAndTerminalTags() {
            var plugin = new EntryPoint();
            SentryEvent tracked = null;
            // The processor keeps the last event it sees, so the assertions expect the Warning to
            // be that event and the Information to reach it only as a breadcrumb.
            SentrySdk.ConfigureScope(scope => scope.AddEventProcessor(e => tracked = e));
            Log.Information("Order opened");
            Log.Warning("Order failed");
            plugin.Dispose();

            Assert.Equal("Order failed", tracked.Message.Message);
            Assert.Equal(("10.12.47", "dev"), (tracked.Release, tracked.Environment));
            Assert.Equal("Bar 1", tracked.Tags["TerminalName"]);
            Assert.Equal("Cafe LLC", tracked.Tags["CompanyName"]);
            // Null because Lookups.GetHostTerminalsGroup returns null.
            Assert.Null(tracked.Tags["TerminalsGroupName"]);
            Assert.Equal("iiko-sailplay", tracked.Extra["ProjectName"]);
            Assert.Contains(tracked.Breadcrumbs, b => b.Message == "Order opened");
        }

        [Fact]
        public void StartupFailureIsLoggedAndSwallowed() {
            // With Failure set, GetHostTerminal throws, and loading must log it once and not
            // rethrow.
            lookups.Failure = new InvalidOperationException("no terminal");
            new EntryPoint();
            Assert.Equal(new[] { "ERROR no terminal (no terminal)" }, lines);
        }

        [Fact]
        public void SinkMapsLevelsAndRendersWithFormatProvider() {
            var error = new Exception("broken");
            // The de-DE culture renders 1.5 as "1,5", which shows the format provider is used.
            var logger = new LoggerConfiguration().MinimumLevel.Verbose().WriteTo.IikoSink(new CultureInfo("de-DE")).CreateLogger();
            logger.Debug("debug {Value}", 1.5);
            logger.Information("info");
            logger.Warning("warning");
            logger.Error("error");
            logger.Error(error, "error with exception");
            logger.Fatal(error, "fatal");
            // Expected mapping: Debug goes to Warn, Information to Info, Warning to Warn, and both
            // Error and Fatal to Error.
            Assert.Equal(new[] { "WARN debug 1,5", "INFO info", "WARN warning", "ERROR error", "ERROR error with exception (broken)", "ERROR fatal (broken)" }, lines);
        }

        sealed class RecordingLog : ILog {
            readonly List<string> lines;

            public RecordingLog(List<string> lines) {
                this.lines = lines;
            }

            public void Info(string message) => lines.Add("INFO " + message);
            public void Warn(string message) => lines.Add("WARN " + message);
            public void Error(string message) => lines.Add("ERROR " + message);
            /// <summary>
            /// The exception's message is added in parentheses, and the expected strings depend on
            /// this format.
            /// </summary>
            public void Error(string message, Exception exception) => lines.Add($"ERROR {message} ({exception.Message})");
        }

        /// <summary>
        /// The terminal and the restaurant are found; the terminals group lookup returns null.
        /// </summary>
        sealed class Lookups : IOperationService, ITerminal, IRestaurant {
            /// <summary>
            /// When set, this is thrown from GetHostTerminal.
            /// </summary>
            public Exception Failure;

            /// <summary>
            /// A new Guid is returned on every read.
            /// </summary>
            public Guid Id => Guid.NewGuid();
            public string Name => "Bar 1";
            public string DepartmentCode => "D-01";
            public string CompanyName => "Cafe LLC";
            public Guid DepartmentId => Guid.NewGuid();

            public ITerminal GetHostTerminal() => Failure == null ? this : throw Failure;
            public ITerminalsGroup GetHostTerminalsGroup() => null;
            public IRestaurant GetHostRestaurant() => this;
        }
    }
}

// Replacement for the Sentry.Serilog package, which no registry here serves: the options, the
// WriteTo.Sentry extension and a sink that hands events and breadcrumbs on to the Sentry SDK.
using Sentry;
using Sentry.Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using System;

namespace Sentry.Serilog {
    public class SentrySerilogOptions : SentryOptions {
        public LogEventLevel MinimumBreadcrumbLevel { get; set; }
        public LogEventLevel MinimumEventLevel { get; set; }
    }

    sealed class SentrySink : ILogEventSink, IDisposable {
        readonly SentrySerilogOptions options;
        readonly IDisposable sdk;

        public SentrySink(SentrySerilogOptions options, IDisposable sdk) {
            this.options = options;
            this.sdk = sdk;
        }

        public void Emit(LogEvent logEvent) {
            // Serilog's Verbose and Debug both are Sentry's Debug; the levels above keep their order.
            var rank = Math.Max(0, (int)logEvent.Level - 1);
            if(logEvent.Level >= options.MinimumEventLevel) {
                var sentryEvent = new SentryEvent(logEvent.Exception) { Message = logEvent.RenderMessage(), Level = (SentryLevel)rank };
                foreach(var property in logEvent.Properties) {
                    sentryEvent.SetExtra(property.Key, (property.Value as ScalarValue)?.Value ?? property.Value.ToString());
                }
                SentrySdk.CaptureEvent(sentryEvent);
            } else if(logEvent.Level >= options.MinimumBreadcrumbLevel) {
                SentrySdk.AddBreadcrumb(logEvent.RenderMessage(), level: (BreadcrumbLevel)(rank - 1));
            }
        }

        /// <summary>
        /// Log.CloseAndFlush disposes the sink; closing the SDK sends the events still queued.
        /// </summary>
        public void Dispose() {
            sdk.Dispose();
        }
    }
}

namespace Serilog {
    public static class SentrySinkExtensions {
        public static LoggerConfiguration Sentry(this LoggerSinkConfiguration loggerConfiguration, Action<SentrySerilogOptions> configure) {
            var options = new SentrySerilogOptions();
            configure(options);
            return loggerConfiguration.Sink(new SentrySink(options, SentrySdk.Init(options)));
        }
    }
}

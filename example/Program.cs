using Resto.Front.Api;
using System;

namespace Example {
    /// <summary>
    /// Does the host's part: it sets the log and the lookups, loads the plug-in where the host does
    /// once the licence check has passed, and unloads it on Enter.
    /// </summary>
    public static class Program {
        public static void Main(string[] args) {
            PluginContext.Log = new ConsoleLog();
            PluginContext.Operations = new Operations(args);
            var plugin = new Plugin.EntryPoint();
            Console.ReadLine();
            plugin.Dispose();
        }
    }

    sealed class ConsoleLog : ILog {
        public void Info(string message) => Console.WriteLine("INFO " + message);
        public void Warn(string message) => Console.WriteLine("WARN " + message);
        public void Error(string message) => Console.WriteLine("ERROR " + message);
        public void Error(string message, Exception exception) => Console.WriteLine("ERROR " + message + Environment.NewLine + exception);
    }

    /// <summary>
    /// Built from [terminal name] [terminals group name] [restaurant name] [department code]
    /// [company name]; a lookup whose argument is missing returns null, as the host's may.
    /// </summary>
    sealed class Operations : IOperationService, ITerminal, ITerminalsGroup, IRestaurant {
        readonly string[] args;

        public Operations(string[] args) {
            this.args = args;
        }

        string Arg(int index) => index < args.Length ? args[index] : null;

        public Guid Id { get; } = Guid.NewGuid();
        Guid ITerminalsGroup.Id { get; } = Guid.NewGuid();
        public Guid DepartmentId { get; } = Guid.NewGuid();
        public string DepartmentCode => Arg(3);
        public string CompanyName => Arg(4);
        string ITerminal.Name => Arg(0);
        string ITerminalsGroup.Name => Arg(1);
        string IRestaurant.Name => Arg(2);

        public ITerminal GetHostTerminal() => Arg(0) == null ? null : this;
        public ITerminalsGroup GetHostTerminalsGroup() => Arg(1) == null ? null : this;
        public IRestaurant GetHostRestaurant() => Arg(2) == null ? null : this;
    }
}

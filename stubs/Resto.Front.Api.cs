// Stand-in for the host's plug-in API: only the members that src/ calls. The host sets
// PluginContext and checks the licence of the module named by PluginLicenseModuleIdAttribute.
using System;

namespace Resto.Front.Api {
    public interface IFrontPlugin : IDisposable {
    }

    public interface ILog {
        void Info(string message);
        void Warn(string message);
        void Error(string message);
        void Error(string message, Exception exception);
    }

    public interface ITerminal {
        Guid Id { get; }
        string Name { get; }
    }

    public interface ITerminalsGroup {
        Guid Id { get; }
        string Name { get; }
    }

    public interface IRestaurant {
        string Name { get; }
        string DepartmentCode { get; }
        string CompanyName { get; }
        Guid DepartmentId { get; }
    }

    public interface IOperationService {
        ITerminal GetHostTerminal();
        ITerminalsGroup GetHostTerminalsGroup();
        IRestaurant GetHostRestaurant();
    }

    public static class PluginContext {
        public static ILog Log { get; set; }
        public static IOperationService Operations { get; set; }
    }
}

namespace Resto.Front.Api.Attributes {
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute {
        public PluginLicenseModuleIdAttribute(int moduleId) {
        }
    }
}

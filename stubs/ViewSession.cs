// Stand-in for the session in which the plug-in's views would run; no view is part of this project.
namespace Awesome.Iiko.ViewSession {
    public static class ViewSession {
        public static void Initialize() {
        }

        public static void Shutdown() {
        }
    }
}

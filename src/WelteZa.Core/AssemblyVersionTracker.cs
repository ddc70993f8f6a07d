using System.Reflection;

namespace WelteZa.Core
{
    /// <summary>
    /// The version of the running program.
    /// </summary>
    public static class AssemblyVersionTracker
    {
        public static Version? Version => Assembly.GetEntryAssembly()?.GetName().Version;
    }
}

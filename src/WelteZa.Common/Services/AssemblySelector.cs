using System;

namespace WelteZa.Common.Services
{
    /// <summary>
    /// Names a type whose assembly this assembly works with.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AssemblySelectorAttribute : Attribute
    {
        public AssemblySelectorAttribute(Type type)
        {
            Type = type;
        }

        public Type Type { get; }
    }

    /// <summary>
    /// The settings services of this library; named by AssemblySelector.
    /// </summary>
    public static class SettingsManager
    {
    }

    /// <summary>
    /// The scheduling services of this library; named by AssemblySelector.
    /// </summary>
    public static class TimeScheduleService
    {
    }

    /// <summary>
    /// A service that has a connection state.
    /// </summary>
    public interface ICommonService
    {
        CommonServiceState State { get; }
    }

    public enum CommonServiceState
    {
        Disconnected,
        Connected
    }
}

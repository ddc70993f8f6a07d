using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace WelteZa.UI.Kit
{
    /// <summary>
    /// Hands out one command instance per key and command type; an entry lives as long as its key.
    /// </summary>
    public static class ExCommandsFactory
    {
        private static readonly ConditionalWeakTable<object, Dictionary<Type, object>> Commands = new();

        public static T Get<T>(object key) where T : new()
        {
            var commands = Commands.GetValue(key, _ => new Dictionary<Type, object>());
            lock (commands)
            {
                if (!commands.TryGetValue(typeof(T), out var command))
                {
                    command = new T();
                    commands.Add(typeof(T), command);
                }

                return (T)command;
            }
        }
    }
}

// Stands in for the signal plumbing of the Qt binding (SignalAttribute, Signals.ActivateSignal and
// AttachSignal): a plain stand-in that delivers a signal to the handlers attached to its instance.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Ralnomex.Qt.Core;

namespace Ralnomex.Internal.Qml
{
    public enum NetVariantType
    {
        Bool,
        Real
    }

    /// <summary>
    /// Declares a signal a class raises, with the types of its arguments.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class SignalAttribute : Attribute
    {
        public string Name { get; }
        public NetVariantType[] Parameters { get; }

        public SignalAttribute(string name, params NetVariantType[] parameters)
        {
            Name = name;
            Parameters = parameters;
        }
    }

    public static class Signals
    {
        private static readonly ConditionalWeakTable<object, Dictionary<string, List<Action<IList<object>>>>> Handlers =
            new ConditionalWeakTable<object, Dictionary<string, List<Action<IList<object>>>>>();

        /// <summary>
        /// Calls every handler attached to the instance for the signal, in the order attached.
        /// </summary>
        public static void ActivateSignal(object instance, string signalName, params object[] args)
        {
            Action<IList<object>>[] handlers;
            lock (Handlers)
            {
                if (!Handlers.TryGetValue(instance, out var signals) || !signals.TryGetValue(signalName, out var list))
                    return;
                handlers = list.ToArray();
            }
            foreach (var handler in handlers)
                handler(args);
        }

        internal static IDisposable Attach(object instance, string signalName, Action<IList<object>> handler)
        {
            lock (Handlers)
            {
                var signals = Handlers.GetOrCreateValue(instance);
                if (!signals.TryGetValue(signalName, out var list))
                    signals[signalName] = list = new List<Action<IList<object>>>();
                list.Add(handler);
                return new Detach(() =>
                {
                    lock (Handlers)
                        list.Remove(handler);
                });
            }
        }

        private sealed class Detach : IDisposable
        {
            private Action _detach;

            internal Detach(Action detach)
            {
                _detach = detach;
            }

            public void Dispose()
            {
                _detach?.Invoke();
                _detach = null;
            }
        }
    }
}

namespace Ralnomex.Qt.Core
{
    public static class SignalExtensions
    {
        /// <summary>
        /// Attaches a handler to a signal of the instance; the handler gets the signal's arguments
        /// and disposing the result detaches it.
        /// </summary>
        public static IDisposable AttachSignal(this object instance, string signalName, Action<IList<object>> handler)
        {
            return Internal.Qml.Signals.Attach(instance, signalName, handler);
        }
    }
}

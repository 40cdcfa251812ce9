using System;
using System.Collections.Generic;

namespace TelriRen.Messaging
{
    /// <summary>
    /// Game-wide message hub: a post reaches every handler connected to its message at that time.
    /// A plain handler hears every post of its message; a handler taking an argument hears the
    /// posts carrying an argument of its type.
    /// </summary>
    public static class GlobalHub
    {
        private static readonly Dictionary<Messages, List<Delegate>> _handlers = new Dictionary<Messages, List<Delegate>>();

        public static void Connect(Messages message, Action handler)
        {
            HandlersOf(message).Add(handler);
        }

        public static void Connect<T>(Messages message, Action<T> handler)
        {
            HandlersOf(message).Add(handler);
        }

        public static void Disconnect(Messages message, Action handler)
        {
            Remove(message, handler);
        }

        public static void Disconnect<T>(Messages message, Action<T> handler)
        {
            Remove(message, handler);
        }

        public static void Post(Messages message)
        {
            // Iterates a copy, so handlers may connect or disconnect during the post.
            foreach (Delegate handler in HandlersOf(message).ToArray())
            {
                if (handler is Action)
                {
                    ((Action) handler)();
                }
            }
        }

        public static void Post<T>(Messages message, T argument)
        {
            foreach (Delegate handler in HandlersOf(message).ToArray())
            {
                if (handler is Action<T>)
                {
                    ((Action<T>) handler)(argument);
                }
                else if (handler is Action)
                {
                    ((Action) handler)();
                }
            }
        }

        private static List<Delegate> HandlersOf(Messages message)
        {
            List<Delegate> list;
            if (!_handlers.TryGetValue(message, out list))
            {
                list = new List<Delegate>();
                _handlers[message] = list;
            }
            return list;
        }

        /// <summary>
        /// Removes the last connection equal to handler (same method and target), as -= does.
        /// </summary>
        private static void Remove(Messages message, Delegate handler)
        {
            List<Delegate> list = HandlersOf(message);
            int index = list.LastIndexOf(handler);
            if (index >= 0)
            {
                list.RemoveAt(index);
            }
        }
    }
}

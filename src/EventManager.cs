/*
 * Routes each event by key, either a SimpleEvent value or the event's static type T, to all
 * handlers combined into one delegate. Connect adds a handler to the stored delegate, and Send
 * calls that delegate once. Disconnect of a SimpleEvent removes the last matching handler.
 */
using System;
using System.Collections.Generic;

namespace GameEventSystem
{
    /// <summary>
    /// Handlers are kept as multicast delegates, so a handler may disconnect itself or another
    /// while Send runs; that Send still calls the handlers connected when it began.
    /// </summary>
    public static class EventManager
    {
        static readonly Dictionary<SimpleEvent, Action> simpleHandlers = new Dictionary<SimpleEvent, Action>();
        static readonly Dictionary<Type, Delegate> typedHandlers = new Dictionary<Type, Delegate>();

        public static void Connect(SimpleEvent simpleEvent, Action handler)
        {
            // When the key is absent, handlers stays null, and null + handler gives just the
            // handler.
            simpleHandlers.TryGetValue(simpleEvent, out var handlers);
            simpleHandlers[simpleEvent] = handlers + handler;
        }

        public static void Disconnect(SimpleEvent simpleEvent, Action handler)
        {
            if (simpleHandlers.TryGetValue(simpleEvent, out var handlers))
                simpleHandlers[simpleEvent] = handlers - handler;
        }

        public static void Send(SimpleEvent simpleEvent)
        {
            if (simpleHandlers.TryGetValue(simpleEvent, out var handlers))
                handlers?.Invoke();
        }

        public static void Connect<T>(Action<T> handler)
        {
            typedHandlers.TryGetValue(typeof(T), out var handlers);
            typedHandlers[typeof(T)] = Delegate.Combine(handlers, handler);
        }

        public static void Send<T>(T typedEvent)
        {
            // The key is the compile-time T, so sending an event typed as a derived class reaches
            // only handlers connected for that exact type.
            if (typedHandlers.TryGetValue(typeof(T), out var handlers))
                ((Action<T>)handlers)?.Invoke(typedEvent);
        }
    }
}

// Stands in for the "Advanced C# Messenger" (Unify community wiki): the static string-keyed event hub whose Callback delegates are in src/Callback.cs.
using System;
using System.Collections.Generic;

public class MessengerException : Exception
{
    public MessengerException(string message) : base(message) { }
}

public static class Messenger
{
    /// <summary>
    /// Nothing here ever clears the table, so listeners stay across scene loads in this stub; the
    /// wiki's messenger clears its non-permanent events whenever a level loads.
    /// </summary>
    public static Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    // The event's listeners, or null if nobody listens; throws if they have another signature than T.
    static T Listeners<T>(string eventType) where T : Delegate
    {
        Delegate d;
        if (!eventTable.TryGetValue(eventType, out d) || d == null) return null;
        if (!(d is T))
            throw new MessengerException(string.Format("Event \"{0}\" has listeners of type {1}, not {2}.", eventType, d.GetType(), typeof(T)));
        return (T)d;
    }

    static void Add<T>(string eventType, T listener) where T : Delegate
    {
        eventTable[eventType] = Delegate.Combine(Listeners<T>(eventType), listener);
    }

    static void Remove<T>(string eventType, T listener) where T : Delegate
    {
        // Removing from an event that has no entry returns quietly here; the wiki's messenger
        // throws a ListenerException when asked to remove a listener from an event it does not
        // know.
        if (!eventTable.ContainsKey(eventType)) return;
        Delegate rest = Delegate.Remove(Listeners<T>(eventType), listener);
        if (rest == null) eventTable.Remove(eventType); else eventTable[eventType] = rest;
    }

    public static void AddListener(string eventType, Callback handler) { Add(eventType, handler); }
    public static void AddListener<T>(string eventType, Callback<T> handler) { Add(eventType, handler); }
    public static void AddListener<T, U>(string eventType, Callback<T, U> handler) { Add(eventType, handler); }
    public static void AddListener<T, U, V, W>(string eventType, Callback<T, U, V, W> handler) { Add(eventType, handler); }

    public static void RemoveListener(string eventType, Callback handler) { Remove(eventType, handler); }
    public static void RemoveListener<T>(string eventType, Callback<T> handler) { Remove(eventType, handler); }
    public static void RemoveListener<T, U>(string eventType, Callback<T, U> handler) { Remove(eventType, handler); }
    public static void RemoveListener<T, U, V, W>(string eventType, Callback<T, U, V, W> handler) { Remove(eventType, handler); }

    public static void Broadcast(string eventType)
    { Callback c = Listeners<Callback>(eventType); if (c != null) c(); }
    public static void Broadcast<T>(string eventType, T arg1)
    { Callback<T> c = Listeners<Callback<T>>(eventType); if (c != null) c(arg1); }
    public static void Broadcast<T, U>(string eventType, T arg1, U arg2)
    { Callback<T, U> c = Listeners<Callback<T, U>>(eventType); if (c != null) c(arg1, arg2); }
    public static void Broadcast<T, U, V>(string eventType, T arg1, U arg2, V arg3)
    { Callback<T, U, V> c = Listeners<Callback<T, U, V>>(eventType); if (c != null) c(arg1, arg2, arg3); }
    public static void Broadcast<T, U, V, W>(string eventType, T arg1, U arg2, V arg3, W arg4)
    { Callback<T, U, V, W> c = Listeners<Callback<T, U, V, W>>(eventType); if (c != null) c(arg1, arg2, arg3, arg4); }
    public static void Broadcast<T, U, V, W, X>(string eventType, T arg1, U arg2, V arg3, W arg4, X arg5)
    { Callback<T, U, V, W, X> c = Listeners<Callback<T, U, V, W, X>>(eventType); if (c != null) c(arg1, arg2, arg3, arg4, arg5); }
}

/*
 * Static event registries that map each GameEvent to a list of callbacks, in three forms: no
 * arguments, one typed argument and two typed arguments. Subscribers call AddListener, publishers
 * call CallEvent, and entries stay until RemoveListener or Clear, so a listener that is never
 * removed keeps its target alive and keeps being called. Each closed generic type, such as
 * EventManager1<int> and EventManager1<string>, has its own separate dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Scripting;

[DefaultExecutionOrder(-11)]
public class EventManager
{
    public static Dictionary<GameEvent, List<Action>> EventDictionary = new Dictionary<GameEvent, List<Action>>();
    /// <summary>
    /// Duplicates are not filtered here, so adding the same delegate twice makes it run twice per
    /// call; the delegate is returned so the caller can keep it for RemoveListener.
    /// </summary>
    public static Action AddListener(GameEvent _event, Action method)
    {
        if (!EventDictionary.ContainsKey(_event))
        {
            EventDictionary.Add(_event, new List<Action>());
        }
        EventDictionary[_event].Add(method);

        return method;
    }

    public static void RemoveListener(GameEvent _event, Action method)
    {
        if (EventDictionary.ContainsKey(_event))
            EventDictionary[_event].Remove(method);
    }

    public static void CallEvent(GameEvent _event)
    {
        if (!EventDictionary.ContainsKey(_event))
            return;

        // Indexes into the live list and rereads Count each step, so a listener added during
        // dispatch also runs in the same call.
        for (int i = 0; i < EventDictionary[_event].Count; i++)
        {
            EventDictionary[_event][i].Invoke();
        }
    }

    /// <summary>
    /// Clears only this dictionary and EventManager1&lt;object&gt;; the other closed types of
    /// EventManager1, and every EventManager2, keep their listeners.
    /// </summary>
    public static void Clear()
    {
        EventDictionary.Clear();
        EventManager1<object>.Clear();
    }
}

public class EventManager1<T>
{
    public static Dictionary<GameEvent, List<Action<T>>> EventDictionaryWithParam = new Dictionary<GameEvent, List<Action<T>>>();

    public static void AddListener(GameEvent _event, Action<T> method)
    {
        if (!EventDictionaryWithParam.ContainsKey(_event))
        {
            EventDictionaryWithParam.Add(_event, new List<Action<T>>());
        }
        // A delegate equal to one already listed, meaning the same method on the same target, is
        // ignored.
        if (EventDictionaryWithParam[_event].Contains(method)) return;
        EventDictionaryWithParam[_event].Add(method);
    }

    public static void RemoveListener(GameEvent _event, Action<T> method)
    {
        if (EventDictionaryWithParam.ContainsKey(_event))
            EventDictionaryWithParam[_event].Remove(method);
    }

    public static void CallEvent(GameEvent _event, T param)
    {
        if (!EventDictionaryWithParam.ContainsKey(_event))
            return;

        for (int i = 0; i < EventDictionaryWithParam[_event].Count; i++)
        {
            EventDictionaryWithParam[_event][i].Invoke(param);
        }
    }


    public static void Clear()
    {
        EventDictionaryWithParam.Clear();
    }
}

public class EventManager2<T, U>
{
    public static Dictionary<GameEvent, List<Action<T, U>>> EventDictionaryWithParam = new Dictionary<GameEvent, List<Action<T, U>>>();

    public static void AddListener(GameEvent _event, Action<T, U> method)
    {
        if (!EventDictionaryWithParam.ContainsKey(_event))
        {
            EventDictionaryWithParam.Add(_event, new List<Action<T, U>>());
        }
        if (EventDictionaryWithParam[_event].Contains(method)) return;
        EventDictionaryWithParam[_event].Add(method);
    }

    public static void RemoveListener(GameEvent _event, Action<T, U> method)
    {
        if (EventDictionaryWithParam.ContainsKey(_event))
            EventDictionaryWithParam[_event].Remove(method);
    }

    public static void CallEvent(GameEvent _event, T param, U param2)
    {
        if (!EventDictionaryWithParam.ContainsKey(_event))
            return;

        for (int i = 0; i < EventDictionaryWithParam[_event].Count; i++)
        {
            EventDictionaryWithParam[_event][i].Invoke(param, param2);
        }
    }


    public static void Clear()
    {
        EventDictionaryWithParam.Clear();
    }
}

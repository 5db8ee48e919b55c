/*
 * Maps each EventKey to one listener on a single eagerly created instance; TriggerEvent hands its
 * object to the listener for that key and does nothing when none is registered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


//事件管理
public class EventManager
{
    private static EventManager eventManager = new EventManager();

    public static EventManager Instance
    {
        get { return eventManager; }
    }

    //注册
    public void RegisterEvent(EventKey eventKey, Action<object> listener)
    {
        // Dictionary.Add throws for a key already present, so a key must be removed before it can
        // be registered again.
        eventDictionary.Add(eventKey, listener);
    }

    //移除
    public void RemoveListening(EventKey eventKey)
    {
        eventDictionary.Remove(eventKey);
    }
    //触发
    public void TriggerEvent(EventKey eventKey, object mess)
    {
        Action<object> action;
        if (EventManager.eventManager.eventDictionary.TryGetValue(eventKey,out action))
        {
            action.Invoke(mess);
        }
    }
    //事件字典
    private Dictionary<EventKey, Action<object>> eventDictionary = new Dictionary<EventKey, Action<object>>();

 
}

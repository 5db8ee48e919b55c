using System;
using System.Collections.Generic;

/// <summary>
/// 多播事件对象, like UnityEvent&lt;T&gt;: Invoke calls every handler added. A field of a derived
/// type subscribes with <c>field += handler</c>, even while the field is still null.
/// </summary>
public class MonoEvent<T>
{
    private List<Action<T>> calls = new List<Action<T>>();

    public void AddListener(Action<T> call)
    {
        calls.Add(call);
    }

    public void Invoke(T arg)
    {
        // A copy, so a handler may subscribe while the event runs.
        foreach (Action<T> call in calls.ToArray())
        {
            call(arg);
        }
    }

    /// <summary>
    /// ModelTouch.ModelTouchEvent is a field, not a C# event, so <c>+=</c> needs this operator, and
    /// its result must be the field's own type. A null field gets a new event.
    /// </summary>
    public static ModelTouchEvent operator +(MonoEvent<T> e, Action<T> call)
    {
        ModelTouchEvent result = (object)e as ModelTouchEvent ?? new ModelTouchEvent();
        ((MonoEvent<T>)(object)result).AddListener(call);
        return result;
    }

    /// <summary>
    /// <c>field -= handler</c> takes the handler off again; a null field stays null.
    /// </summary>
    public static ModelTouchEvent operator -(MonoEvent<T> e, Action<T> call)
    {
        if (e != null) e.calls.Remove(call);
        return (ModelTouchEvent)(object)e;
    }
}

/*
 * Modal that keeps a list of parameterless callbacks and runs them, in the order they were added
 * and skipping nulls, when the window closes and before the base close.
 */
using System.Collections.Generic;

using UnityEngine;


//
// модалка с колбэками:)
//
public class CallbackWindow : ModalWindow
{
    //
    // delegate
    //
    public delegate void Callback();


    public void SetCallback(Callback callback)
    {
        _callbacks.Add(callback);
    }


    public override void Close()
    {
        foreach (var callback in _callbacks)
        {
            if (callback != null)
                callback();
        }
        base.Close();
    }


    //
    // сполнить волю мирских сил
    //
    protected List<Callback> _callbacks = new List<Callback>();
}

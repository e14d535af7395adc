/*
 * Lazily builds one instance of a plain, non-component class on the first read of Instance.
 */
using System;
using UnityEngine;

public abstract class Singleton<T> where T : Singleton<T>
{
    private static T instance;

    public static T Instance
    {
        get 
        {
            if(instance == null)
            {
                instance = CreateInstance();
            }
            return instance;
        }
    }

    protected static T CreateInstance()
    {
        // Passing true lets Activator use a non-public parameterless constructor.
        return Activator.CreateInstance(typeof(T), true) as T;
    }
}

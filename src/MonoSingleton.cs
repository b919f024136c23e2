using UnityEngine;

namespace UnityProjectExtenions { }

/// <summary>
/// A component with one live instance: Awake sets it and calls InternalInit; OnDestroy calls
/// InternalOnDestroy and clears it.
/// </summary>
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    public static T instance { get; private set; }

    private void Awake()
    {
        instance = (T)this;
        InternalInit();
    }

    private void OnDestroy()
    {
        InternalOnDestroy();
        if (instance == this)
        {
            instance = null;
        }
    }

    protected abstract void InternalInit();

    protected abstract void InternalOnDestroy();
}

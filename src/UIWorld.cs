using UnityEngine;
using System;

/// <summary>
/// Unified worldview.
/// </summary>
public abstract class UIWorld<T> : Twitchy.TwitchyObject where T : UnityEngine.Object
{
    #region Variables

    /// <summary>
    /// The instance.
    /// </summary>
    static private T inst;

    #endregion

    /// <summary>
    /// The instance.
    /// </summary>
    protected static T instance
    {
        get { return UIWorld<T>.inst; }
    }

    /// <summary>
    /// Establishs the Twitchy singleton.
    /// </summary>
    /// <returns><c>true</c>, if the singleton was established, <c>false</c> otherwise.</returns>
    /// <param name="_singleton">The singleton.</param>
    protected bool EstablishTwitchySingleton(T _singleton)
    {
        // The first call wins; later ones return false and leave the stored instance unchanged.
        if (UIWorld<T>.instance != null)
        {
            return false;
        }

        UIWorld<T>.inst = _singleton;
        return true;
    }

    /// <summary>
    /// Ends the world.
    /// </summary>
    public virtual void EndWorld()
    {
        GameObject.Destroy(this.gameObject);
        // Clearing the static instance lets a later object become the singleton.
        UIWorld<T>.inst = null;
    }
}

/*
 * Switches between five lighting groups through static methods. Each method returns early if its
 * group is the one it last turned on, otherwise turns off that last group, turns its own on and
 * records it. Groups already active in the scene are not tracked, since lastGroup starts null and
 * only these methods set it. The methods use instance with no null check, so Awake must have run
 * first.
 */
using UnityEngine;
using Twitchy;

public class LightingController : TwitchySingleton<LightingController>
{
    [SerializeField] private GameObject signUpGroup;
    [SerializeField] private GameObject mainMenuGroup;
    [SerializeField] private GameObject selectCarGroup;
    [SerializeField] private GameObject pvcPreviewGroup;
    [SerializeField] private GameObject raceGroup;
    
    /// <summary>
    /// Tracks the group these methods last turned on, and stays null until the first Set call,
    /// which therefore only activates.
    /// </summary>
    private GameObject lastGroup = null;

    void Awake()
    {
        EstablishTwitchySingleton(this);
    }

    /// <summary>
    /// Exposes the protected singleton instance to other classes.
    /// </summary>
    public static LightingController Instance
    {
        get
        {
            return instance;
        }
    }

    public static void SetSignUp()
    {
        //set over with current then done
        if(instance.lastGroup == instance.signUpGroup)
        {
            // Returning here skips both SetActive calls when the sign-up group is already the
            // current one.
            return;
        }

        //force disable current
        if (instance.lastGroup != null)
        {
            // For a GameObject, the gameObject property returns the object itself, so this
            // deactivates the previous group.
            instance.lastGroup.gameObject.SetActive(false);
        }

        instance.signUpGroup.gameObject.SetActive(true);
        instance.lastGroup = instance.signUpGroup;
    }

    public static void SetMainMenu()
    {
        if (instance.lastGroup == instance.mainMenuGroup)
        {
            return;
        }

        //force disable current
        if (instance.lastGroup != null)
        {
            instance.lastGroup.gameObject.SetActive(false);
        }

        instance.mainMenuGroup.gameObject.SetActive(true);
        instance.lastGroup = instance.mainMenuGroup;
    }

    public static void SetSelectCar()
    {
        if (instance.lastGroup == instance.selectCarGroup)
        {
            return;
        }

        //force disable current
        if (instance.lastGroup != null)
        {
            instance.lastGroup.gameObject.SetActive(false);
        }

        // A null selectCarGroup field throws here after the previous group has already been turned
        // off.
        instance.selectCarGroup.gameObject.SetActive(true);
        instance.lastGroup = instance.selectCarGroup;
    }

    public static void SetPvcPreview()
    {
        if (instance.lastGroup == instance.pvcPreviewGroup)
        {
            return;
        }

        //force disable current
        if (instance.lastGroup != null)
        {
            instance.lastGroup.gameObject.SetActive(false);
        }

        instance.pvcPreviewGroup.gameObject.SetActive(true);
        instance.lastGroup = instance.pvcPreviewGroup;
    }

    public static void SetRace()
    {
        //set over with current then done
        if (instance.lastGroup == instance.raceGroup)
        {
            return;
        }

        //force disable current
        if (instance.lastGroup != null)
        {
            instance.lastGroup.gameObject.SetActive(false);
        }

        instance.raceGroup.gameObject.SetActive(true);
        // Recording the race group makes the next Set call turn it off before activating another
        // group.
        instance.lastGroup = instance.raceGroup;
    }
}

/*
 * Drives one LeanTween value from 0 to 1 through UpdateValue, blending whichever of anchored
 * position, Euler angles, scale and image colour are switched on between their start and end
 * settings. StartAnimation plays it forward or in reverse, turns the activeOnStart and activeOnEnd
 * objects on or off at the ends, and calls the callback on completion or moved by shiftCallback
 * seconds. Reset puts the enabled properties back to their start values, hides both object groups
 * and clears the shifted-callback flag. If cacheRectTransform is unset, Awake uses the object's
 * own RectTransform.
 */
using UnityEngine;
using System;

public class UIAnimationBox : MonoBehaviour
{
    #region PublicVariables

    public bool autoStart = false;
    public int sequenceGroup = 0;

    public RectTransform cacheRectTransform;

    public bool anchoredPosition = false;
    public Vector2 startPos;
    public Vector2 endPos;

    public bool eulerAngles = false;
    public Vector3 startAng;
    public Vector3 endAng;

    public bool scale = false;
    public Vector3 startScale;
    public Vector3 endScale;

    public bool imageColor = false;
    public UnityEngine.UI.Image targetImage;
    public Color startColor;
    public Color endColor;

    public float time = 1f;
    /// <summary>
    /// Any value other than 1 goes to setRepeat. Reverse play ignores this and pingPong.
    /// </summary>
    public int loopTime = 1;
    public float delay = 0f;
    public bool pingPong = false;
    public LeanTweenType easingType = LeanTweenType.notUsed;
	public AnimationCurve easingCurve = null;

    public GameObject[] activeOnStart;
    public GameObject[] activeOnEnd;
    public float activeDelay = 0f;

    /// <summary>
    /// A negative value fires the callback that many seconds before the end, a positive value that
    /// many seconds after completion, and zero fires it exactly at completion.
    /// </summary>
    public float shiftCallback = 0f;
    #endregion

    #region PrivateVariables

    /// <summary>
    /// Set when a negative shift has already scheduled the callback, so the completion handler does
    /// not call it again. Only Reset sets it back to false.
    /// </summary>
    private bool callbackShifted = false;
    private LTDescr tweener;

    #endregion

    public void StartAnimation(Action callback = null, bool reverse = false)
    {
        if (reverse)
            startReverseAnimation(callback);
        else
            startAnimation(callback);
    }

	private void startAnimation(Action callback = null)
	{
		//Active Object
		ActiveGameObject(activeOnStart, true);

		//Start animation
		tweener =
		    LeanTween.value(gameObject, UpdateValue, 0f, 1f, time);

		//Option: Loop
		if (loopTime != 1)
			tweener.setRepeat(loopTime);

		//Option: Delay
		if (delay > 0f)
			tweener.setDelay(delay);

		//Option: Looping bounce
		if (pingPong)
			tweener.setLoopPingPong();

		//Option: Ease type
		if (easingType == LeanTweenType.animationCurve)
		{
			// With animationCurve, easingCurve supplies the easing. With notUsed, no easing is set
			// and LeanTween's default applies.
			tweener.setEase(easingCurve);
		}
		else if (easingType != LeanTweenType.notUsed)
		{
			tweener.setEase(easingType);
		}


		//Option: Shift callback
		if (shiftCallback < 0)
		{
			// Example: time 1 and shiftCallback -0.3 schedule the callback 0.7 s after this call,
			// without counting delay. A shift of -2 gives a delay that is not positive, so a
			// non-null callback runs at once.
			callbackShifted = true;
			if ((time + shiftCallback) > 0)
				LeanTween.delayedCall(time + shiftCallback, callback);
			else if (callback != null)
				callback();
		}

		//Handle Finished
		tweener.setOnComplete(() => {
			//Active Object
			ActiveGameObject(activeOnEnd, true);

			//Callback finished.
			if (!callbackShifted && callback != null)
			{
				// A positive shift runs the callback that many seconds after completion.
				if (shiftCallback == 0)
					callback();
				else
					LeanTween.delayedCall(shiftCallback, callback);
			}
		});
	}

	/// <summary>
	/// Mirrors startAnimation from 1 down to 0. The end objects are hidden first and the start
	/// objects at completion. There is no repeat or ping-pong here.
	/// </summary>
	private void startReverseAnimation(Action callback = null)
	{
		//Active Object
		ActiveGameObject(activeOnEnd, false);

		//Start animation
		tweener =
			LeanTween.value(gameObject, UpdateValue, 1f, 0f, time);

		//Option: Delay
		if (delay > 0f)
			tweener.setDelay(delay);

		//Option: Ease type
		if (easingType == LeanTweenType.animationCurve)
		{
			tweener.setEase(easingCurve);
		}
		else if (easingType != LeanTweenType.notUsed)
		{
			tweener.setEase(easingType);
		}

		//Option: Shift callback
		if (shiftCallback < 0)
		{
			callbackShifted = true;
			if ((time + shiftCallback) > 0)
				LeanTween.delayedCall(time + shiftCallback, callback);
			else if (callback != null)
				callback();
		}

		//Handle Finished
		tweener.setOnComplete(() => {
			//Active Object
			ActiveGameObject(activeOnStart, false);

			//Callback finished.
			if (!callbackShifted && callback != null)
			{
				if (shiftCallback == 0)
					callback();
				else
					LeanTween.delayedCall(shiftCallback, callback);
			}

		});
	}

    /// <summary>
    /// Each entry is switched to isActive, and the array itself must be assigned.
    /// </summary>
    public void ActiveGameObject(GameObject[] objectList, bool isActive)
    {
        foreach (GameObject obj in objectList)
        {
            obj.SetActive(isActive);
        }
    }

    #region Private

    private void UpdateValue(float t)
    {
        if (anchoredPosition)
        {
            // Linear blend: with t 0.25, start (0,0) and end (100,40) give (25,10).
            cacheRectTransform.anchoredPosition = startPos + ((endPos - startPos) * t);
        }

        if (eulerAngles)
        {
            // Each angle component is blended on its own, not by the shortest turn. From 350 to 10
            // the angle passes 180 at t 0.5.
            cacheRectTransform.localEulerAngles = startAng + ((endAng - startAng) * t);
        }

        if (scale)
        {
            cacheRectTransform.localScale = startScale + ((endScale - startScale) * t);
        }

        if (imageColor)
        {
            // Colour blend: t 0 gives startColor and t 1 gives endColor. Alpha is blended too.
            targetImage.color = startColor * (1 - t) + endColor * t;
        }
    }

    #endregion

    #region MonoBehaviour

    private void Awake()
    {
        if (cacheRectTransform == null)
        {
            cacheRectTransform = transform as RectTransform;
        }
    }

    private void Start()
    {
        if (autoStart)
        {
            StartAnimation();
        }
    }

    #endregion

    /// <summary>
    /// Unity also calls a public Reset when the component is reset in the editor.
    /// </summary>
    public void Reset()
    {
        callbackShifted = false;

        if (anchoredPosition)
        {
            cacheRectTransform.anchoredPosition = startPos;
        }

        if (eulerAngles)
        {
            cacheRectTransform.localEulerAngles = startAng;
        }

        if (scale)
        {
            cacheRectTransform.localScale = startScale;
        }

        if (imageColor)
        {
            targetImage.color = startColor;
        }

        ActiveGameObject(activeOnStart, false);
        ActiveGameObject(activeOnEnd, false);
    }
}

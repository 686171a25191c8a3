/*
 * Loading screen panel with a status text and a progress slider, which runs a dot-counting
 * coroutine while enabled. OnDisable stops every coroutine on this behaviour before the base
 * cleanup.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Twitchy.Localization;

public class LoadingPanelView : UIPanelView
{
    [SerializeField]
    public Text txt_loading;
    [SerializeField]
    public Slider slr_loading;

    public void SetLoadingText(string text)
    {
        txt_loading.text = text;
    }

    public void SetLoadingPercentage(float percentage)
    {
        slr_loading.value = percentage;
    }

    protected override void OnEnable()
    {
        StartCoroutine(AnimateLoadingText());

        base.OnEnable();
    }

    protected override void OnDisable()
    {
        StopAllCoroutines();

        base.OnDisable();
    }

    IEnumerator AnimateLoadingText()
    {
        string loadingText = TwitchyDynamicLocalizer.Get("LOADING");
        // Number of dots appended on the current pass.
        int point = 0;

        while(true)
        {
            for(int i=0; i < point; i++)
            {
                loadingText += ".";
            }

            yield return new WaitForSeconds(1f);

            point++;
            // Wraps the counter so it cycles 0, 1, 2, 3, 0, advancing once per second.
            point %= 4;
        }
    }
}

/*
 * Runs the part modding animation panel. PlayPartModAnim fills a slider over
 * partModAnimBarFillTime seconds in a coroutine and then calls its callback. ShowSuccessLayer
 * fills the mod display and requests state 1 on every success animation, and the first internal
 * button raises OnPartModSuccessConfirmed. Leaving returns each success animation to state 0 and
 * calls the leave callback once all of them report back.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using static Delegate;
using Twitchy;
using Twitchy.UI;


public class PartModdingAnimPanel : UIPanelView
{
	[SerializeField]
	protected Image partIconImg;

	[SerializeField]
	protected Image stickerIconImg;

	[SerializeField]
	protected Slider partModAnimBar;
	
	[SerializeField]
	protected float partModAnimBarFillTime = 2f;

	[SerializeField]
	protected TwitchyGeneralInterface successLayer;

    [SerializeField]
    private ModDisplayPanel modData;

	public System.Action OnPartModSuccessConfirmed;
	
	protected IEnumerator playingPartModAnim(System.Action _callback)
	{
		float timePassed = 0f;
		while(timePassed < partModAnimBarFillTime)
		{
			// The value is set before the yield, and time then grows by the frame's delta.
			// Example: with a 2 second fill time and 0.5 seconds passed, the bar reads 0.25.
			partModAnimBar.value = timePassed / partModAnimBarFillTime;

			yield return null;

            timePassed += Time.deltaTime;

		}

		// Set to exactly full, because the last value written inside the loop is below 1.
		partModAnimBar.value = 1f;

		if (_callback != null)
		{
			_callback();
		}

	}

	protected void showSuccessLayer()
	{
		//show success layer
		successLayer.gameObject.SetActive(true);
		for (int i = 0; i < successLayer.anims.Length; i++)
		{
			successLayer.anims[i].RequestedStateIndex = 1;
		}
	}

	protected override void SetInternalBtns()
	{
		internalButtonAry[0].onClick += (GameObject _go) =>
		{
			if (OnPartModSuccessConfirmed != null)
				OnPartModSuccessConfirmed();
		};
		
		base.SetInternalBtns();
	}

	protected override void Set()
	{

		partModAnimBar.value = 0f;
		
		base.Set();
	}

	public void SetPartsData(string _partID)
	{
		PartsType type = PartsDataManager.GetPartsTypeByPartId(_partID);

		UIResourceManager.SetPartIcon(_partID, partIconImg, type, true);
	}

    public void SetPartsData(string _partID,string sticker,Color color)
    {

        // Loads both the part and its sticker icon as body type, and the color tints only the part
        // icon.
        UIResourceManager.SetPartIcon(_partID, partIconImg, PartsType.body, true);
        partIconImg.color = color;
        UIResourceManager.SetPartIcon(sticker, stickerIconImg, PartsType.body, true);
    }

	public override void PlayViewEnterAnimation(System.Action callback)
	{
        // Activates the first back-canvas decoration and adds its color animation to layer 1
        // before the base enter animation plays.
        backCanvasDecorativeGOAry[0].SetActive(true);
        var colorAnim = backCanvasDecorativeGOAry[0].GetComponent<TwitchyImageColorDynamic>();
        this.panelChangeAnimationController.LayeredAnimations.AcceptLayerAddCell(1, colorAnim);

		base.PlayViewEnterAnimation(callback);
	}
	
	public override void PlayViewLeaveAnimation(System.Action callback)
	{
		// The base leave animation is not called here. Completion is counted per success animation
		// instead: with 3 animations, the callback runs when the third one finishes and the count
		// reaches 0.
		panelChangeAnimationController = null;
		int loadCheckCnt = successLayer.anims.Length;
		System.Action loadCheckAnimLeave = ()=>{
			--loadCheckCnt;
			if(loadCheckCnt <= 0 && callback != null)
			callback();	
		};
		
		for(int i = 0; i < successLayer.anims.Length; i++)
		{
			
			successLayer.anims[i].AcceptSetRequestedStateIndex(0, ()=>{
				loadCheckAnimLeave();
			});
		}
	}

	public void PlayPartModAnim(System.Action _callback)
	{
		StartCoroutine(playingPartModAnim(_callback));
	}

    public void ShowSuccessLayer(ModSlotData modSlotData)
    {
        this.modData.SetupModData(modSlotData, false);

        showSuccessLayer();
	}
}

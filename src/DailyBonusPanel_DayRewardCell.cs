/*
 * Holds serialized references for a daily reward cell's thumbnail, day label and claimed banner.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyBonusPanel_DayRewardCell : MonoBehaviour
{
	[SerializeField] protected Image rewardThumbnail;
	[SerializeField] protected Text dayValue;
	[SerializeField] protected GameObject clearBanner;
}

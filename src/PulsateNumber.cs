using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pulsate number.
/// </summary>
public class PulsateNumber : MonoBehaviour
{

    /// <summary>
    /// Count type.
    /// </summary>
    private enum CountType
    {

        /// <summary>
        /// The decimal.
        /// </summary>
        Decimal,

        /// <summary>
        /// The number.
        /// </summary>
        Number,

        /// <summary>
        /// The time.
        /// </summary>
        Time
    }

    /// <summary>
    /// The num text.
    /// </summary>
    public Text numText;

    /// <summary>
    /// The show add num.
    /// </summary>
    public bool showAddNum;

    /// <summary>
    /// The scale animation.
    /// </summary>
    public bool scaleAnimation;

    /// <summary>
    /// The type.
    /// </summary>
    [SerializeField]
    private CountType type;

    /// <summary>
    /// The target number.
    /// </summary>
    [SerializeField]
    private float targetNum;

    /// <summary>
    /// The current num.
    /// </summary>
    [SerializeField]
    private float currentNum;

    /// <summary>
    /// The time span.
    /// </summary>
    private TimeSpan timeSpan;

    /// <summary>
    /// The add time.
    /// </summary>
    public float addTime = 0.5f;

    /// <summary>
    /// The sub string bafore.
    /// </summary>
    public string subStringBafore = string.Empty;

    /// <summary>
    /// The sub string after.
    /// </summary>
    public string subStringAfter = string.Empty;

    /// <summary>
    /// The finished.
    /// </summary>
    private bool finished = true;

    /// <summary>
    /// Gets or sets the current num.
    /// </summary>
    /// <value>The current num.</value>
    public int CurrentNum
    {
        get { return (int)currentNum; }
        set
        {
            // Setting both values makes a running count settle on this value instead of an older
            // target, and the text changes at once.
            currentNum = value;
            targetNum = value;
            numText.text = this.GetFormaledText((int)currentNum);
        }
    }

    /// <summary>
    /// Gets or sets the target num.
    /// </summary>
    /// <value>The target num.</value>
    public int TargetNum
    {
        get { return (int)targetNum; }
        set
        {
            // Only increases get a floating label. The gain is measured against the old target, so
            // this check has to run before targetNum is overwritten below.
            if (showAddNum && value - targetNum > 0)
            {
                StartCoroutine(ShowCoinsAnimation((int)(value - targetNum), showAddNum, scaleAnimation));
            }
            targetNum = value;
            // A running count reads targetNum every frame, so changing the target is enough;
            // starting another coroutine would run two counts on the same value.
            if (!finished)
            {
                return;
            }
            StartCoroutine(PendingToAddCoins());
        }
    }

    /// <summary>
    /// Gets the formaled text.
    /// </summary>
    /// <returns>The formaled text.</returns>
    /// <param name="intVal">Int value.</param>
    private string GetFormaledText(int intVal)
    {
        switch (this.type)
        {
            case CountType.Decimal:
                // "D0" prints plain digits; "N0" adds group separators for the current culture.
                return subStringBafore + intVal.ToString("D0") + subStringAfter;
            case CountType.Number:
                return subStringBafore + intVal.ToString("N0") + subStringAfter;
            case CountType.Time:
                // In Time mode the value is milliseconds, e.g. 83456 shows as "01:23.456".
                this.timeSpan = TimeSpan.FromMilliseconds(intVal);
                return subStringBafore + string.Format(
                    "{0:00}:{1:00}.{2:000}",
                    this.timeSpan.Minutes,
                    this.timeSpan.Seconds,
                    this.timeSpan.Milliseconds) + subStringAfter;
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Add the specified num.
    /// </summary>
    /// <param name="num">Number.</param>
    public void Add(int num)
    {
        targetNum += num;

        if (showAddNum || scaleAnimation)
        {
            StartCoroutine(ShowCoinsAnimation(num, showAddNum, scaleAnimation));
        }

        if (!finished)
        {
            return;
        }
        StartCoroutine(this.PendingToAddCoins());
    }

    /// <summary>
    /// Raises the disable event.
    /// </summary>
    private void OnDisable()
    {
        // Unity stops running coroutines on disable, so the next count must be allowed to start.
        finished = true;
    }

    /// <summary>
    /// Pendings to add coins.
    /// </summary>
    /// <returns>The to add coins.</returns>
    private IEnumerator PendingToAddCoins()
    {
        // Clamping keeps rate = 1 / addTime at 100 per second or less, so the count lasts at least
        // about a hundredth of a second.
        if (this.addTime < 0.01f)
        {
            this.addTime = 0.01f;
        }

        finished = false;
        var t = 0f;
        var rate = 1f / addTime;
        while (t < 1f)
        {
            t += Time.deltaTime * rate;
            // Lerping from the already moved value makes the count ease out. Once t reaches 1 the
            // value lands exactly on the target.
            currentNum = Mathf.Lerp(currentNum, this.targetNum, t);
            numText.text = this.GetFormaledText((int)currentNum);
            yield return null;
        }
        finished = true;
    }

    /// <summary>
    /// Shows the coins animation.
    /// </summary>
    /// <returns>The coins animation.</returns>
    /// <param name="num">Number.</param>
    /// <param name="addLable">If set to <c>true</c> add lable.</param>
    /// <param name="scaleAni">If set to <c>true</c> scale ani.</param>
    private IEnumerator ShowCoinsAnimation(int num, bool addLable, bool scaleAni)
    {
        // A zero change has nothing to show.
        if (num == 0)
        {
            yield break;
        }
        if (this.addTime < 0.01f)
        {
            this.addTime = 0.01f;
        }
        float t = 0f;
        float rate = 1f / addTime;
        Text lb = null;
        Vector3 startPos = Vector3.zero, endPos = Vector3.zero;
        Color startColor = Color.white;

        if ( addLable )
        {
            // The clone is parented under this object and destroyed when the loop ends.
            lb = UnityEngine.Object.Instantiate( this.numText ) as Text;
            if (num > 0)
            {
                // Gains rise from 50 units below into place in green; losses rise from the number
                // to 50 units above in red.
                startPos = this.numText.rectTransform.localPosition + Vector3.down * 50f;
                endPos = this.numText.rectTransform.localPosition;
                startColor = Color.green;
                lb.text = this.GetFormaledText( num );
            }
            else
            {
                endPos = this.numText.rectTransform.localPosition + Vector3.up * 50f;
                startPos = this.numText.rectTransform.localPosition;
                startColor = Color.red;
                lb.text = this.GetFormaledText(num);
            }
            lb.rectTransform.SetParent(this.transform);
            lb.rectTransform.localScale = Vector3.one;
            lb.rectTransform.localPosition = startPos;
        }
        while (t < 1f)
        {
            t += Time.deltaTime * rate;
            if ( addLable )
            {
                lb.rectTransform.localPosition = Vector3.Lerp( startPos, endPos, t );
                // Subtracting black times t lowers only alpha, so the label fades from opaque to
                // clear as t goes from 0 to 1.
                lb.color = startColor - Color.black * ( 1 - Mathf.Lerp( 1, 0, t ) );
            }
            if ( scaleAni)
            {
                // Vector3.Lerp clamps the negative half of the sine, so the scale bounces between
                // 1 and 1.2. It settles at 1 because Sin(12) is negative.
                numText.rectTransform.localScale = Vector3.Lerp( Vector3.one, Vector3.one + Vector3.one * .2f, Mathf.Sin( t * 12 ) );
            }
            yield return null;
        }
        if (addLable)
        {
            UnityEngine.Object.Destroy(lb.gameObject);
        }
    }
}

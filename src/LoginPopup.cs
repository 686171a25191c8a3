/*
 * Confirm popup with two input fields whose current text is exposed read-only as PlayerId and
 * SecretCode; its refresh writes the yes/no labels before the base runs.
 */
using UnityEngine;
using UnityEngine.UI;
using Twitchy.Localization;


/// <summary>
/// 登入popup
/// </summary>
public class LoginPopup : ConfirmPopup
{
    [SerializeField]
    private InputField playerIdInputField;
    [SerializeField]
    private InputField secretCodeInputField;

    public string PlayerId
    {
        get { return playerIdInputField.text; }
    }

    public string SecretCode
    {
        get { return secretCodeInputField.text; }
    }

    protected override void refreshDisplay()
    {
        textDict[valueAry[2]] = yes;
        textDict[valueAry[3]] = no;

        // The base is ConfirmPopup's refresh, which writes the same two labels again before title
        // and message are set.
        base.refreshDisplay();
    }
}

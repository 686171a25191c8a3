/*
 * Shows log lines on an on-screen Text panel and, optionally, in the Unity console, and draws an
 * IMGUI debug menu with game test actions. The first TwitchyDebug to wake becomes the static
 * instance, and every static method returns silently while there is none. Log wraps each message
 * in a rich-text color tag that feeds both outputs, and UpdateLog rebuilds the panel from the kept
 * lines. List and dictionary display calls are passed on to a DictionaryDisplayer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TwitchyDebug : MonoBehaviour
{
	[SerializeField] protected Text debugText;

	[SerializeField] protected Image debugBg;

	[SerializeField] protected Slider bgSlider;

	[SerializeField] protected Slider textSlider;

	/// <summary>
	/// Upper bound on kept log lines; the oldest lines are dropped first.
	/// </summary>
	[SerializeField] protected int maxLineNum;

	protected List<string> lines = new List<string>();

	[SerializeField] protected DictionaryDisplayer dictionaryDisplayer;

	[SerializeField] protected bool showConsoleDebug = false;

	[SerializeField] protected bool showScreenDebug = false;

	private bool debugMenu = false;

	protected static TwitchyDebug instance = null;

	public static TwitchyDebug Instance
	{
		get
		{
			return instance;
		}
	}

	/// <summary>
	/// Only the first instance hooks up the sliders; later copies leave them unwired.
	/// </summary>
	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			bgSlider.onValueChanged.AddListener(HandleChangeBG);
		
			textSlider.onValueChanged.AddListener(HandleChangeText);
		}
	}

	private void HandleChangeBG(float arg0)
	{
		// A slider value of 0 gives a transparent background, 1 opaque black, and 0.5
		// half-transparent black.
		debugBg.color = Color.Lerp(Color.clear, Color.black, arg0);
	}

	private void HandleChangeText(float arg0)
	{
		// Font size runs from 20 to 40; a slider value of 0.5 gives 30.
		debugText.fontSize = (int)Mathf.Lerp(20, 40, arg0);
	}

	private void UpdateLog()
	{
		// Keeps the newest maxLineNum lines: 12 lines with a limit of 10 remove the first 2.
		if (lines.Count >= maxLineNum)
		{
			int delCount = lines.Count - maxLineNum;
			lines.RemoveRange(0, delCount);
		}

		//clear the text
		debugText.text = string.Empty;


		// The whole text is rebuilt from lines on each call, one entry per row, then the object is
		// moved last among its siblings so it draws over them.
		foreach (string line in lines)
		{
			debugText.text += line + "\n";
		}

		//change the sort to the last order

		transform.SetAsLastSibling();
	}

	#region logging
	public static void Log(string text)
	{
		Log(text, Color.white);
	}
	
	public static void LogError(string error)
	{
		Log(error, Color.red, true);
	}


	/// <summary>
	/// Alpha is dropped from the tag, so Color32 (255,0,0) becomes "#FF0000". Lines are stored only
	/// while showScreenDebug is on, so turning it on later shows no earlier messages.
	/// </summary>
	public static void Log(string text, Color32 color, bool error = false)
	{
		if (instance == null)
		{
			return;
		}
		//generate the color string
		string colorCode = "#" + color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
		
		//combine in html style
		string textColor = "<color=" + colorCode + ">" + text + "</color>";
		
		if (instance.showConsoleDebug == true)
		{
			if (error == true)
			{
				Debug.LogError(textColor);
			}
			else
			{
				Debug.Log(textColor);
			}
		}
		
		if (instance.showScreenDebug == true)
		{
			instance.lines.Add(textColor);
			instance.UpdateLog();
		}
	}
	#endregion

	#region onscreen display

	//Key value list display
	public static void UpdateList(string listName, List<string> list)
	{
		if (instance == null)
		{
			return;
		}
		instance.dictionaryDisplayer.UpdateList(listName, list);
	}

	public static void RemoveList(string listName)
	{
		if (instance == null)
		{
			return;
		}
		instance.dictionaryDisplayer.RemoveList(listName);
	}

	public static void UpdateDictionary(string dictName, IDictionary dictionary)
	{
		if (instance == null)
		{
			return;
		}
		instance.dictionaryDisplayer.UpdateDictionary(dictName, dictionary);
	}

	public static void RemoveDictionary(string dictName)
	{
		if (instance == null)
		{
			return;
		}
		instance.dictionaryDisplayer.RemoveDictionary(dictName);
	}

	public static void ClearDictionary()
	{
		if (instance == null)
		{
			return;
		}
		instance.dictionaryDisplayer.ClearDictionary();
	}

	#endregion

	#region on screen GUI

	private void OnGUI()
	{
		// Buttons are a fifth of the screen width and a third as tall, placed in columns at
		// multiples of btnWidth and in two rows; on a 1000-pixel-wide screen each is 200 by about
		// 67.
		float btnWidth = Screen.width * 0.2f;
		float btnHeight = btnWidth / 3f;
		Rect rect = new Rect(0f, 0f, btnWidth, btnHeight);
		string msg = string.Empty;
		// Opening or closing the menu toggles the text, the background and both sliders together,
		// then refreshes the text.
		if (debugMenu == false)
		{

			if (GUI.Button(rect, "Debug"))
			{
				debugMenu = true;
				debugText.enabled = debugMenu;
				debugBg.enabled = debugMenu;
				bgSlider.gameObject.SetActive(debugMenu);
				textSlider.gameObject.SetActive(debugMenu);
				UpdateLog();
			}
		}
		else
		{
			if (GUI.Button(rect, "Close"))
			{
				debugMenu = false;
				debugText.enabled = debugMenu;
				debugBg.enabled = debugMenu;
				bgSlider.gameObject.SetActive(debugMenu);
				textSlider.gameObject.SetActive(debugMenu);
				UpdateLog();
			}

			rect = new Rect(0f, btnHeight, btnWidth, btnHeight);
			if (GUI.Button(rect, "Clear"))
			{
				lines.Clear();
				UpdateLog();
			}
			
			rect = new Rect(btnWidth, 0f, btnWidth, btnHeight);
			msg = GameDataManager.SystemSettingManager.FunctionTest ? "Func Test On" : "Func Test Off";
			if (GUI.Button(rect, msg))
			{
				GameDataManager.SystemSettingManager.FunctionTest = !GameDataManager.SystemSettingManager.FunctionTest;
			}

			// The test value button appears only while function test mode is on.
			if (GameDataManager.SystemSettingManager.FunctionTest)
			{
				rect = new Rect(btnWidth, btnHeight, btnWidth, btnHeight);
				msg = GameDataManager.SystemSettingManager.TestValue ? "Value On" : "Value Off";
				if (GUI.Button(rect, msg))
				{
					GameDataManager.SystemSettingManager.TestValue = !GameDataManager.SystemSettingManager.TestValue;
				}
			}
			rect = new Rect(btnWidth * 2f, 0f, btnWidth, btnHeight);
			if (GUI.Button(rect, "Save"))
			{
				GameLocalSaveManager.SaveDebugLog(debugText.text);
			}

			rect = new Rect(btnWidth * 3f, 0f, btnWidth, btnHeight);
			if (GUI.Button(rect, "Skip Tut"))
			{
				GameLocalSaveManager.SaveTutorialStep(65);
			}
			
			rect = new Rect(btnWidth * 3f, btnHeight, btnWidth, btnHeight);
			if (GUI.Button(rect, "Log Views"))
			{
				MainUIController.Instance.LogCurrentView();
			}

			rect = new Rect(btnWidth * 4f, 0f, btnWidth, btnHeight);
			// Win and Lost also close the menu after calling RaceManager.
			if (GUI.Button(rect, "Win"))
			{
				RaceManager.DebugWin(true, 3);
				
				debugMenu = false;
				debugText.enabled = debugMenu;
				debugBg.enabled = debugMenu;
				bgSlider.gameObject.SetActive(debugMenu);
				textSlider.gameObject.SetActive(debugMenu);
				UpdateLog();
			}
			
			rect = new Rect(btnWidth * 4f, btnHeight, btnWidth, btnHeight);
			if (GUI.Button(rect, "Lost"))
			{
				RaceManager.DebugWin(false, 0);
				
				debugMenu = false;
				debugText.enabled = debugMenu;
				debugBg.enabled = debugMenu;
				bgSlider.gameObject.SetActive(debugMenu);
				textSlider.gameObject.SetActive(debugMenu);
				UpdateLog();
			}
		}
	}

	#endregion
}

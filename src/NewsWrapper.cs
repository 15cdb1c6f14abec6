/*
 * Sets the fonts and sizes of the news and parental popup GUI styles on this GameObject, and adds
 * a blocking rectangle drawn above other UI. Static Show and Hide start or deactivate the news
 * system with localized texts; the system calls Lock to toggle the blocker and focus lock. Awake
 * must run before Show, since Lock uses the static block.
 */
using UnityEngine;
using News;

public class NewsWrapper : MonoBehaviour
{
	public Font font;
	/// <summary>
	/// Static so the static Lock callback can reach it; a later Awake overwrites it.
	/// </summary>
	private static UIBlockingRect block;
	
	private void Awake()
	{
		UIElement element = gameObject.AddComponent<UIElement>();
		element.zIndex = 99999;
		
		block = gameObject.AddComponent<UIBlockingRect>();
		block.checkFullscreen = true;
		// Stays off until the news system requests a lock.
		block.enabled = false;
		
		NewsGUI newsGUI = GetComponent<NewsGUI>();
		ParentalPopup parentalPopup = GetComponent<ParentalPopup>();
		
		SetupFont(newsGUI.styleBtnStart, font, 32);
		SetupFont(newsGUI.styleCounterStart, font, 24);
		SetupFont(parentalPopup.stylePopupCounter, font, 48);
		SetupFont(parentalPopup.stylePopupOk, font, 32);
		SetupFont(parentalPopup.stylePopup, font, 24);
		SetupFont(newsGUI.styleBannerTitle, font, 32);
	}
	private void SetupFont(GUIStyle _style, Font _font, int _size)
	{
		_style.font = _font;
		_style.fontSize = _size;
	}
	
	public static void Show()
	{
		News.NewsSystem.Start(null, Lock, OnButtonClicked, LocaManager.GetString("BUTTON_NEWS"), LocaManager.GetString("PARENTAL_BUTTON"), 
			LocaManager.GetString("PARENTAL_INFO"), LocaManager.GetString("PARENTAL_CONFIRM"), LocaManager.GetString("NEWS_HEADER"));
	}

	public static void Hide()
	{
		News.NewsSystem.Deactivate();
	}
	
	private static void Lock(bool _lock)
	{
		block.enabled = _lock;
		FocusManager.SetLocked(_lock);
	}
	
	/// <summary>
	/// Any button plays the same click sound.
	/// </summary>
	private static void OnButtonClicked(NewsGUI.ButtonName _buttonName)
	{
		SoundPlayer.Instance.Play(ESound.ButtonClick);
	}
}

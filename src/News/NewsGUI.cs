/*
 * Draws the news entry point and the news list with IMGUI, and keeps the screen state in static
 * fields shared by every caller. OnGUI draws by state: in start it draws the news button with a
 * counter of new entries, and in news it draws the entries' banners and a close button. SetState
 * is the one place the state changes: it enables the parental popup or marks the news as shown,
 * then tells NewsSystem.callbackLock whether game input should be locked. Awake must run before
 * SetState, which uses the stored instance, and Setup supplies the texts that are drawn.
 */
using UnityEngine;

namespace News {
// The news button and the news screen, drawn with IMGUI in scaled GUI units.
public class NewsGUI : MonoBehaviour {
	
	/// <summary>
	/// These values are handed to NewsSystem.callbackClick for each pressed button.
	/// </summary>
	public enum ButtonName {
		start = 0,
		banner,
		close
	}
	
	public GUIStyle styleBtnStart = new GUIStyle();
	public GUIStyle styleCounterStart = new GUIStyle();
	public GUIStyle styleBannerTitle = new GUIStyle();
	public GUIStyle styleBanner = new GUIStyle();
	public GUIStyle styleBtnClose = new GUIStyle();
	
	/// <summary>
	/// The state starts as off, the enum's zero value, so nothing is drawn until SetState is
	/// called.
	/// </summary>
	static public GuiState state { get; protected set; }
	
	static NewsGUI instance;
	static string buttonTextStd, buttonTextParental, parentalPopupText, parentalPopupButtonText, bannerTitle;
	
	ParentalPopup parentalPopup;
	
	void Awake() {
		instance = this;
		parentalPopup = GetComponent<ParentalPopup>();
	}
	
	void OnGUI() {
		// Only this component's own buttons use the scaled matrix; the popup below is drawn with
		// the identity matrix.
		GuiScaling.SetScaling(true);
		if(state == GuiState.start) {
			DrawStart();
		} else if(state == GuiState.news) {
			DrawNews();
		}
		GuiScaling.SetScaling(false);
		// the popup is drawn while it slides in or out
		if(parentalPopup.enabled) {
			parentalPopup.Draw();
		}
	}
	
	void DrawStart() {
		Rect rect = new Rect(GuiScaling.scaledWidth - styleBtnStart.fixedWidth - styleBtnStart.margin.right, 
							 GuiScaling.scaledHeight - styleBtnStart.fixedHeight - styleBtnStart.margin.bottom, 
							 styleBtnStart.fixedWidth, styleBtnStart.fixedHeight);
		if(GUI.Button(rect, NewsSystem.parentalMode ? buttonTextParental : buttonTextStd, styleBtnStart)) {
			Click(ButtonName.start);
			// A game that supplies callbackRequest decides itself and answers through OnGetFocus;
			// without it, focus is granted at once.
			if(NewsSystem.callbackRequest != null) {
				NewsSystem.callbackRequest();
			} else {
				OnGetFocus();
			}
		}
		if(NewsSystem.numNewNews > 0) {
			Rect rectCounter = new Rect(rect.x + rect.width - styleCounterStart.fixedWidth, rect.y - styleCounterStart.margin.bottom, 
										styleCounterStart.fixedWidth, styleCounterStart.fixedHeight);
			GUI.Label(rectCounter, NewsSystem.numNewNews.ToString(), styleCounterStart);
		}
	}
	
	void DrawNews() {
		GUI.Label(new Rect(0, styleBannerTitle.margin.top, GuiScaling.scaledWidth, styleBannerTitle.fixedHeight), bannerTitle, styleBannerTitle);
		// Each drawn banner moves y down by its top margin plus its height, and banners without a
		// texture take no space.
		float y = styleBannerTitle.margin.top + styleBannerTitle.fixedHeight;
		foreach(NewsEntry entry in NewsSystem.entries) {
			// entries get their banner when the list is finished
			if(entry.banner == null || entry.banner.texture == null) {
				continue;
			}
			y += styleBanner.margin.top;
			Rect rect = new Rect((GuiScaling.scaledWidth - styleBanner.fixedWidth)/2, y, styleBanner.fixedWidth, styleBanner.fixedHeight);
			if(GUI.Button(rect, entry.banner.texture.texture, styleBanner)) {
				Click(ButtonName.banner);
				Application.OpenURL(entry.link);
			}
			y += styleBanner.fixedHeight;
		}
		Rect rectClose = new Rect(GuiScaling.scaledWidth - styleBtnClose.fixedWidth - styleBtnClose.margin.right, 
								  styleBtnClose.margin.top, styleBtnClose.fixedWidth, styleBtnClose.fixedHeight);
		if(GUI.Button(rectClose, "X", styleBtnClose)) {
			Click(ButtonName.close);
			SetState(GuiState.start);
		}
	}
	
	static void Click(ButtonName _buttonName) {
		if(NewsSystem.callbackClick != null) {
			NewsSystem.callbackClick(_buttonName);
		}
	}
	
	public static void Setup(string _buttonTextStd, string _buttonTextParental, string _parentalPopupText, string _parentalPopupButtonText, string _bannerTitle) {
		buttonTextStd = _buttonTextStd;
		buttonTextParental = _buttonTextParental;
		parentalPopupText = _parentalPopupText;
		parentalPopupButtonText = _parentalPopupButtonText;
		bannerTitle = _bannerTitle;
	}
	
	public static void SetState(GuiState _state) {
		state = _state;
		if(_state == GuiState.parental) {
			instance.parentalPopup.SetTexts(parentalPopupText, parentalPopupButtonText);
			instance.parentalPopup.enabled = true;
		} else if(_state == GuiState.news) {
			NewsSystem.OnNewsShown();
		}
		if(NewsSystem.callbackLock != null) {
			// The lock is true for news and parental, and false for start and off.
			NewsSystem.callbackLock(_state == GuiState.news || _state == GuiState.parental);
		}
	}
	
	// the focus asked for by the news button is granted
	public static void OnGetFocus() {
		// The call only acts from start, so a repeated grant while the news or popup is already
		// open does nothing.
		if(state == GuiState.start) {
			SetState(NewsSystem.parentalMode ? GuiState.parental : GuiState.news);
		}
	}
	
	public static void OnCloseParentalPopup(GuiState _state) {
		SetState(_state);
	}
}
}

/*
 * Shows a confirmation popup that slides in from the right edge and only passes once a finger
 * holds its OK button for confirmDuration seconds, then reports the news state to NewsGUI; its
 * close button reports the start state instead. Finger callbacks track one finger, Update counts
 * down the hold and drives the slide, and Draw renders from the caller's GUI code.
 */
using UnityEngine;
using News;

public class ParentalPopup : FingerHelper {
	
	private int fingerIndex = -1;
	/// <summary>
	/// The label shows (int)confirmCounter+1, so starting just under 5 displays 5 and then counts 4
	/// to 1 down; 4.9999 shows 5 and 0.5 shows 1.
	/// </summary>
	public float confirmDuration = 4.9999f;
	private float confirmCounter = 99;
	
	public GUIStyle stylePopup;
	public GUIStyle stylePopupClose;
	public GUIStyle stylePopupCounter;
	public GUIStyle stylePopupOk;
	
	// rectPopupOk is relative to rectPopup; rectPopupOkAbs is absolute
	private Rect rectPopup, rectPopupClose, rectPopupCounter, rectPopupOk, rectPopupOkAbs; 
	
	private string buttonText, popupText;
	
	private float counter = 0;
	private bool show = false;
	
	private Vector2 posFinger;
		
	void Awake() {
		confirmCounter = confirmDuration;
	}
	
	// Use this for initialization
	void Start () {
		InitGUI();
	}
	
	void OnEnable() {
		confirmCounter = confirmDuration;
		fingerIndex = -1;
		counter = 0;
		show = true;
	}
	
	protected override void OnFingerDown( int _fingerIndex, Vector2 _position ) {
		// Only the first finger pressed inside the OK button is tracked; others are ignored until
		// it lifts.
		if(fingerIndex == -1 && GuiScaling.IsFingerInScaledRect(_position, rectPopupOkAbs)) {
			fingerIndex = _fingerIndex;
		}
	}
	
	protected override void OnFingerUp( int _fingerIndex, Vector2 _position ) {
		if(fingerIndex == _fingerIndex) {
			// Lifting resets the countdown, so the hold must be unbroken.
			confirmCounter = confirmDuration;
			fingerIndex = -1;
		}
	}
	
	protected override void OnFingerHoldDown( int _fingerIndex, Vector2 _position ) {
		if(fingerIndex == _fingerIndex) {
			posFinger = _position;
		}
	}
	
	void Update() {
		UpdateFingers();
		if(show && counter < 1) {
			// counter drives the slide from 0 to 1 at 2 per second, taking half a second each way.
			counter = Mathf.Clamp01(counter+2*Time.deltaTime);
		} else if(!show && counter > 0){
			counter -= 2*Time.deltaTime;
			if(counter <= 0) {
				// Disabling after the slide out stops Update; OnEnable resets everything for the
				// next show.
				enabled = false;
			}
		}
		if(fingerIndex >= 0) {
			// Moving off the button restarts the countdown; posFinger changes only on hold events.
			if(GuiScaling.IsFingerInScaledRect(posFinger, rectPopupOkAbs, true)) {
				confirmCounter -= Time.deltaTime;
				Debug.Log("in " + confirmCounter);
			} else {
				confirmCounter = confirmDuration;
				Debug.Log("out " + confirmCounter);
			}
		}
		// The show check makes the result get reported only once.
		if(confirmCounter <= 0 && show) {
			NewsGUI.OnCloseParentalPopup(GuiState.news);
			show = false;
		}
	}
	
	public void Draw() {
		GuiScaling.SetScaling(true);
		// x moves from the right screen edge at counter 0 to the centred position at 1; counter
		// 0.5 lies halfway.
		float x = rectPopup.x * counter + GuiScaling.scaledWidth * (1-counter);
		GUI.BeginGroup(new Rect(x, rectPopup.y, rectPopup.width, rectPopup.height), popupText, stylePopup);
		{	
			int depth = GUI.depth;
			GUI.depth = 10;
			if(fingerIndex >= 0) {
				GUI.Label(rectPopupCounter, ((int)confirmCounter+1).ToString(), stylePopupCounter);
			}
			// Closing reports the start state and hides at once without the slide out.
			if(GUI.Button(rectPopupClose, string.Empty, stylePopupClose) && show) {
				NewsGUI.OnCloseParentalPopup(GuiState.start);
				FlurryHandler.LogEvent("CloseParentalPopup");
				show = false;
				counter = 0;
				enabled = false;
			}
			// The click result is ignored; confirmation comes only from the timed hold.
			GUI.Button(rectPopupOk, buttonText, stylePopupOk);
			GUI.depth = depth;
		}
		GUI.EndGroup();
		GuiScaling.SetScaling(false);
	}
	
	private void InitGUI() {
		rectPopup = new Rect((GuiScaling.scaledWidth  - stylePopup.fixedWidth)/2 - stylePopup.margin.right, 
							 (GuiScaling.scaledHeight - stylePopup.fixedHeight)/2 - stylePopup.margin.bottom, 
							 stylePopup.fixedWidth, stylePopup.fixedHeight);
		rectPopupClose = new Rect(rectPopup.width - stylePopupClose.fixedWidth - stylePopupClose.margin.right, 
								  stylePopupClose.margin.top, 
								  stylePopupClose.fixedWidth, stylePopupClose.fixedHeight);
		rectPopupCounter = new Rect((rectPopup.width - stylePopupCounter.fixedWidth)/2 - stylePopupClose.margin.right, 
								  	stylePopupCounter.margin.top, 
									stylePopupCounter.fixedWidth, stylePopupCounter.fixedHeight);
		rectPopupOk = new Rect((rectPopup.width - stylePopupOk.fixedWidth)/2 - stylePopupClose.margin.right, 
							   stylePopupOk.margin.top, 
							   stylePopupOk.fixedWidth, stylePopupOk.fixedHeight);
		// Finger positions are screen coordinates, while rectPopupOk is relative to the group, so
		// hit tests use this absolute copy.
		rectPopupOkAbs = new Rect(rectPopupOk.x + rectPopup.x, rectPopupOk.y + rectPopup.y, rectPopupOk.width, rectPopupOk.height);
	}
	
	public void SetTexts(string _popupText, string _buttonText) {
		buttonText = _buttonText;
		popupText = _popupText;
	}
	
	public void Hide() {
		show = false;
	}
}

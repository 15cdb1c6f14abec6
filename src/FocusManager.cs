// The game's input lock: while locked, the game ignores input meant for the screen below.
public static class FocusManager {
	
	static public bool locked { get; private set; }
	
	public static void SetLocked(bool _locked) {
		locked = _locked;
	}
}

/*
 * Button that passes itself to optional animation and init-animation callbacks; a null callback is
 * skipped.
 */
using System;
using DorviLor;

public class ButtonWithAnimCallbacks : ButtonMultiSprites {

	public Action<Button> callback;
	public Action<Button> initCallback;

	public void ExecuteAnimCallback() {
		if (callback != null) {
			callback(this);
		}
	}
	
	public void ExecuteInitAnimCallback() {
		if (initCallback != null) {
			initCallback(this);
		}
	}
}

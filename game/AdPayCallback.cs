/*
 * Receives payment results from the native pay SDK and passes them to one registered handler. A
 * single instance is kept across scenes and is reachable through Instance once Awake has run.
 */
using UnityEngine;
using System;

public class AdPayCallback : MonoBehaviour
{
	private Action<string> callback;
	private static AdPayCallback mInstance;

	public static AdPayCallback Instance {
		get{ return mInstance;}
	}

	void Awake() {
		Debug.Log ("+++AdPayCallback Awake: ");
		mInstance = this;
		DontDestroyOnLoad (this.gameObject );
	}

	public void SetCallback(Action<string> action) {
		callback = action;
		// In debug mode the handler fires at once with the last pay string, without waiting for
		// the SDK.
		if (Adunion4Unity.Instance.isDebug) {
			callback(Adunion4Unity.Instance.debugPayStr);
		}
	}

	// The pay SDK's answer ("1" paid) reaches this method, as AdVedioCallBack.handleResult for videos.
	public void handleResult(string result) {
		Debug.Log ("+++AdPayCallback handleResult: "+result);
		if (callback != null) {
			callback(result);
		}
	}
}

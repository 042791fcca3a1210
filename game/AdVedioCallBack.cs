/*
 * Connects native ad messages to game logic. handleResult runs the one pending reward action when
 * the result is 1. Each frame, Update shows a full-screen ad once the pause timer passes 3 seconds
 * without touches. It also tests touches against the shown video icon: a tap on a skill, teach,
 * shoot or party icon plays a video whose reward sets a PlayerPrefs flag. A tap outside hides the
 * icon and clears isHideClick 2 seconds later.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

public class AdVedioCallBack : MonoBehaviour
{

	private Action callback;

	private static AdVedioCallBack mInstance;

	private bool isPause = false;
	private float timeAtPauseStart = 0;

	private float normalDelay = 0.2f;
	private float overDelay = 0.2f;
	public bool isHideClick = false;

	public static AdVedioCallBack Instance {
		get{ return mInstance;}
	}

	void Awake() {
		Debug.Log ("+++AdVedioCallBack Awake: ");
		mInstance = this;
		DontDestroyOnLoad (this.gameObject );
	}

	public void handleResult(string result) {
		Debug.Log ("+++AdVedioCallBack handleResult: "+result);
		// Only a result that parses to 1 grants the reward, and the callback is then cleared so a
		// repeated success message grants nothing twice.
		if (!string.IsNullOrEmpty(result) && int.Parse(result) == 1) {
			//如果成功
			Debug.Log ("+++AdVedioCallBack");
			if (callback != null) {
				callback();
				callback = null;
			}
		}
	}

	public void SetCallback(Action action) {
		callback = action;
	}

	IEnumerator delayNomal(string index) {
		Debug.Log ("+++ Ready To Show Nomal Delay");
		yield return new WaitForSeconds (this.normalDelay);
		Adunion4Unity.Instance.AndroidFullAd (index);
	}

	IEnumerator delayOver() {
		Debug.Log ("+++ Ready To Show Over Delay");
		yield return new WaitForSeconds (this.overDelay);
		Adunion4Unity.Instance.AndroidFullAd ("12");
	}

	public void showDelayFull(string index) {
		// The coroutine is started by name with index as its argument, so the ad shows after the
		// 0.2 second wait.
		StartCoroutine ("delayNomal",index);
	}

	public void showDelayOver() {
		StartCoroutine ("delayOver");
	}

	public void stratPauseTimer() {
		Debug.Log ("+++ PauseAd Timer Started!");
		timeAtPauseStart = Time.realtimeSinceStartup;
		isPause = true;
	}
	public void stopPauseTimer() {
		Debug.Log ("+++ PauseAd Timer Stoped!");
		isPause = false;
	}
		
	void Update() {
		// realtimeSinceStartup keeps counting while Time.timeScale is 0, so the 3 second timeout
		// still works in a paused game.
		if (isPause && Time.realtimeSinceStartup - timeAtPauseStart > 3) {
			//判定超时
			isPause = false;
			//播放广告
			Adunion4Unity.Instance.AndroidFullAd ("11");
		}
		
		// Any touch restarts the countdown, so the ad only shows after 3 seconds with no touch.
		if (isPause && Input.touchCount > 0) {
			//继续计时
			Debug.Log ("+++ PauseAd Timer Restarted!");
			timeAtPauseStart = Time.realtimeSinceStartup;
		}

		if (Adunion4Unity.Instance.CheckInVideoIconArea()) {
			switch (Adunion4Unity.Instance.curIconName) {
			case "skill":
				this.clickSkill ();
				break;
			case "teach":
				this.clickTeach ();
				break;
			case "shoot":
				this.clickShoot ();
				break;
			case "party":
				this.clickParty ();
				break;
			}
		}
		// CheckNotInPopupIconArea also returns true when no icon is shown, so the name test keeps
		// this branch to the four named icons.
		if (Adunion4Unity.Instance.CheckNotInPopupIconArea()) {
			if (Adunion4Unity.Instance.curIconName == "skill" || Adunion4Unity.Instance.curIconName == "teach" || Adunion4Unity.Instance.curIconName == "shoot" || Adunion4Unity.Instance.curIconName == "party") {
				Adunion4Unity.Instance.HiddenVideoIcon ();
				StartCoroutine ("CanClick");
			}
		}

	}

	public void extraVideoCallback (){
		
	}

	private void clickSkill() {
		Adunion4Unity.Instance.ShowVideoAd ("18");
		SetCallback(()=> {
			PlayerPrefs.SetInt("Skill",1);
			StartCoroutine("CanClick");
			Adunion4Unity.Instance.HiddenVideoIcon();
		});
	}

	private void clickShoot() {
		Adunion4Unity.Instance.ShowVideoAd ("18");
		SetCallback(()=> {
			PlayerPrefs.SetInt("Shoot",1);
			StartCoroutine("CanClick");
			Adunion4Unity.Instance.HiddenVideoIcon();
		});
	}

	private void clickTeach() {
		Adunion4Unity.Instance.ShowVideoAd ("18");
		SetCallback(()=> {
			PlayerPrefs.SetInt("Teach",1);
			StartCoroutine("CanClick");
			Adunion4Unity.Instance.HiddenVideoIcon();
		});
	}

	private void clickParty() {
		Adunion4Unity.Instance.ShowVideoAd ("18");
		SetCallback(()=> {
			PlayerPrefs.SetInt("Party",1);
			StartCoroutine("CanClick");
			Adunion4Unity.Instance.HiddenVideoIcon();
		});
	}

	/// <summary>
	/// Clears the click block set by ShowVideoIcon two seconds after the icon is hidden.
	/// </summary>
	IEnumerator CanClick() {
		yield return new WaitForSeconds (2);
		isHideClick = false;
		Debug.Log ("取消按钮屏蔽");
	}

}

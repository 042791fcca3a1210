using UnityEngine;
using System;

public class Adunion4Unity
{
	private readonly string AndroidAdClassName = "com.offsdkcallnov.UnityCallOffNov";
	private readonly string UnityPlayerName = "com.unity3d.player.UnityPlayer";
	private readonly string AndroidPayClassName = "paycom.paynovoff.PayCallNovOff";


	private static Adunion4Unity mInstance;
	private AndroidJavaClass mAndroidAdClass = null;
	private AndroidJavaClass mAndroidPayClass = null;



	private AndroidJavaObject mActivity = null;
	private AndroidJavaObject mWindow = null;
	internal bool isDebug = false;// 是否是测试,测试时绕过广告
	private bool isShowVideoIcon = false;


	internal string debugPayStr = "";




	public static Adunion4Unity Instance 
	{
		get
		{
			if (mInstance == null) {
				mInstance = new Adunion4Unity ();
				mInstance.Init ();
			}
			return mInstance;
		}
	}


	private void Init()
	{
		#if UNITY_ANDROID && !UNITY_EDITOR
		if (mAndroidAdClass == null)
			mAndroidAdClass = new AndroidJavaClass(AndroidAdClassName);

		if (mAndroidPayClass == null)
			mAndroidPayClass = new AndroidJavaClass(AndroidPayClassName);


		if (mActivity == null) {
			using (AndroidJavaClass UnityPlayer = new AndroidJavaClass(UnityPlayerName)) {
				mActivity = UnityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
			}
		}

		if (mAndroidAdClass != null && mActivity!=null)
			mAndroidAdClass.CallStatic ("init", mActivity);

		if (mAndroidPayClass != null && mActivity!=null)
			mAndroidPayClass.CallStatic ("onCreate", mActivity);

		if (mWindow == null && mActivity != null) {
			mWindow = mActivity.Call<AndroidJavaObject> ("getWindow");
		}




		GameObject rewardObject = new GameObject ();
		rewardObject.name = "AdVedioCallBack";
		GameObject payObject = new GameObject ();
		payObject.name = "PayCallback";

		SetHandleName (rewardObject.name);

		rewardObject.AddComponent<AdVedioCallBack> ();

		if (mAndroidPayClass!=null) 
			mAndroidPayClass.CallStatic ("setHandleName", payObject.name);
		payObject.AddComponent<AdPayCallback> ();

		#endif
	}


	// 设置回调处理器
	private void SetHandleName(string name) {
		mAndroidAdClass.CallStatic("setHandleName", mActivity, name);
	}

	public void ShowBanner(string position) {
	}

	public void CloseBanner() {
		Debug.Log("+++ Close banner For init");
	}

	public void FbShare() {
		Debug.Log("+++ Share To Fb");
		mAndroidAdClass.CallStatic("shareFb", mActivity);
	
	}

	public void SetAdFree() {
		Debug.Log("+++ Ads is free now");
		PlayerPrefs.SetInt ("IS_ADS_FREE", 1);
	}

	public void AndroidFullAd(string type) {
		#if UNITY_ANDROID && !UNITY_EDITOR
		if(PlayerPrefs.GetInt ("IS_ADS_FREE",0) == 1){
		Debug.Log ("+++ FullAd: "+type +" is Free");
		return;
		}
		Debug.Log ("+++ ShowFullScreenAd: "+type);
		mAndroidAdClass.CallStatic ("showFullAd", mActivity, type);
		#endif
	}

	public void ShowFullScreenAd(string type) {
		AdVedioCallBack.Instance.showDelayFull (type);
	}


	public void ShowVideoAd(string type) {
		if (isDebug) {
			Debug.Log("+++ [Debug]ShowVideoAd");
			return;
		}
		Debug.Log ("+++ ShowVideoAd: "+type);
		mAndroidAdClass.CallStatic ("showVideo", mActivity, type);
	}

	public void ExitGame() {
		if (mAndroidAdClass != null) {
			Debug.Log ("+++ ExitGame: ");
			mAndroidAdClass.CallStatic ("showExitDialog", mActivity, "Are you sure exit game?");
		}
	}

	public void Pay(int payid) {
		if (mAndroidPayClass != null) {
			Debug.Log ("+++ pay id: " + payid);
			mAndroidPayClass.CallStatic ("doCharge", payid);
		}
	}

	public void Pay(int payid,string payStr) {
		if (mAndroidPayClass != null) {
			Debug.Log ("+++ pay id: "+payid);
			debugPayStr = payStr;
			mAndroidPayClass.CallStatic ("doCharge", payid,payStr);
		}
	}

	public void ShowToast (string s) {
		Debug.Log ("+++Show Tosat："+s);
		mAndroidAdClass.CallStatic ("toast", s);
	}

	public long getFakeServerTime() {
		System.DateTime  epoch = new System.DateTime(1970,1,1);
		return (System.DateTime.Now - epoch).Ticks/TimeSpan.TicksPerSecond;
	}

	public void Toast(string msg) {
		Debug.Log ("+++ Show Toast:" + msg);
		mAndroidAdClass.CallStatic ("showAlertDialog", msg);
	}

	public void ShowVideoRewardDlg(int gold) {
		string msg = string.Format("Congratulations! Get a double rewards, Gold: {0}", gold);
		Toast (msg);
	}

	public void ShowVideoIcon(string imgName, string position, int x, int y, int w, int h, bool animation) {
		isShowVideoIcon = true;
		curIconName = imgName;
		if (imgName == "teach" || imgName == "skill" || imgName == "party" || imgName == "shoot") {
			AdVedioCallBack.Instance.isHideClick = true;
			Debug.Log ("设置屏蔽按钮");
		}
		mAndroidAdClass.CallStatic ("showVideoIcon", imgName, position, x, y, w, h, animation);
	}
	public void HiddenVideoIcon() {
		isShowVideoIcon = false;
		curIconName = "";
		mAndroidAdClass.CallStatic ("hiddenVideoIcon");
	}

	public void ShowVideoIcon ()
	{
		this.ShowVideoIcon ("doublereward_icon", "14", 70, 30, 226, 165, true);
	}

	public bool CheckInVideoIconArea() {
		if (!isShowVideoIcon)
			return false;

		if (Input.touchCount > 0) {
			if (Input.GetTouch (0).phase == TouchPhase.Began) {
				float x = Input.GetTouch (0).position.x;
				float y = Input.GetTouch (0).position.y;
				bool isOnIcon = mAndroidAdClass.CallStatic<bool> ("checkVideoIconClick", x, y);
				Debug.Log ("+++ CheckInVideoIconArea : x: "+x+" y: "+y+"flag: "+isOnIcon);
				return isOnIcon;
			}
		}
		return false;
	}

	public string dealText(string stringIn) {
		Debug.Log("+++ StringIn== "+stringIn+" ---StringOut== "+stringIn);
		return stringIn;
	}

	public void LogGOsChildsName(GameObject go) {
		Transform[] children = go.GetComponentsInChildren<Transform> ();

		String value = "+++ GameObject " + go.name + " has childs as follow: ";

		foreach(Transform t in children) {
			value += "\n" + t.name;
		}

		Debug.Log (value);
	}

	public void HideChildeByName(GameObject go, string[] names) {
		Transform[] children = go.GetComponentsInChildren<Transform> ();

		String value = "+++ GameObject " + go.name + " has childs as follow: ";
		foreach(Transform t in children) {
			for (int i = 0; i < names.Length; i++) {
				if (names[i] == t.name) {
					t.gameObject.SetActive(false);
					Debug.Log ("+++ child [" + t.name+"] has been deactivated");
				}
			}
			value += "\n" + t.name;
		}

		Debug.Log (value);
	}

	public void LogComponetsName(GameObject go) {
		UnityEngine.Component[] components = go.GetComponents<UnityEngine.Component> ();

		String value = "+++ GameObject " + go.name + " has components as follow: ";

		foreach(UnityEngine.Component t in components) {
			value += "\n" + t.GetType();
		}

		Debug.Log (value);
	}

	public void plusLog(object obj) {
		Debug.Log ("+++ " + obj);
	}

	public string DealText(string s) {
		Debug.Log ("+++ Text +++" + s);
		string text = s;
		switch (s) {
		case "SEASONS":
			text = "季赛";
			break;
		case "Russia":
			text = "俄罗斯";
			break;
		case "FRANCE 2016":
			text = "2016欧洲杯";
			break;
		case "Croatia":
			text = "克罗地亚";
			break;
		case "Romania":
			text = "罗马尼亚";
			break;
		case "Austria":
			text = "奥地利";
			break;
		case "Belgium":
			text = "比利时";
			break;
		case "France":
			text = "法国";
			break;
		case "Portugal":
			text = "葡萄牙";
			break;
		case "Turkey":
			text = "土耳其";
			break;
		case "England":
			text = "英格兰";
			break;
		case "Ireland":
			text = "爱尔兰";
			break;
		case "Poland":
			text = "波兰";
			break;
		case "Wales":
			text = "威尔士";
			break;
		case "Slovakia":
			text = "斯洛伐克";
			break;
		case "Northern Ireland":
			text = "北爱尔兰";
			break;
		case "Czech Republic":
			text = "捷克";
			break;
		case "Sweden":
			text = "瑞典";
			break;
		case "Iceland":
			text = "冰岛";
			break;
		case "QUICK GAME":
			text = "快速比赛";
			break;
		case "Germany":
			text = "德国";
			break;
		case "TRAINING":
			text = "教程";
			break;
		case "Italy":
			text = "意大利";
			break;
		case "LEAGUES":
			text = "联赛";
			break;
		case "Switzerland":
			text = "瑞士";
			break;
		case "SHOOTOUT":
			text = "点球大战";
			break;
		case "Spain":
			text = "西班牙";
			break;
		case "Hungary":
			text = "匈牙利";
			break;
		case "Albania":
			text = "阿尔巴尼亚";
			break;
		case "Ukraine":
			text = "乌克兰";
			break;
		}
		if (s.Contains("Complete the levels as fast as possible."))
			text = "尽量在最短时间内完成关卡。\n拿球，射门，再拿球······\n没射进的球，每个加5秒";
		if (s.Contains("PLAY SEASONS ALL AROUND THE WORLD"))
			text = "         体验世界各地的季赛";
		if (s.Contains("CONNECT UP TO 4 GAME"))
			text = "         和AI进行四场连续的比赛";
		if (s.Contains("WHO WINS THE MOST MATCHES AGAINST THE AI"))
			text = "         看看你和小伙伴谁能打败AI最多次";
		if (s.Contains("SKILL") && s.Contains("GAME"))
			text = "技巧\n训练";
		if (s.Contains("PARTY") && s.Contains("MODE"))
			text = "聚会\n模式";
		if (s.Contains("Exit Stickman Soccer 2016?"))
			text = "Exit 2019 Footbal Fun?";
		return text;
	}

	public string curIconName = "";
	public void FullScreenAndroid (string type)
	{
		this.ShowFullScreenAd (type);
	}

	public bool CheckNotInPopupIconArea() {
		if (curIconName == "")
			return true;
		if (Input.touchCount > 0) {
			if (Input.GetTouch (0).phase == TouchPhase.Began) {
				float x = Input.GetTouch (0).position.x;
				float y = Input.GetTouch (0).position.y;
				bool isOnIcon = mAndroidAdClass.CallStatic<bool> ("checkVideoIconClick", x, y);
				Debug.Log ("+++ CheckInVideoIconArea : x: " + x + " y: " + y + "flag: " + isOnIcon);
				return !isOnIcon;
			}
		}
		return false;
	}
}

/*
 * xUnit facts for the ad and payment bridge. Each starts from World.Fresh, whose result is the log
 * that printed output collects in. Each then drives Adunion4Unity and its two callback handlers by
 * direct calls or World.Do commands, and checks the log, PlayerPrefs and handler fields; waits and
 * Host.Frame move time on.
 */
using System;
using UnityEngine;
using Xunit;

public class AdBridgeTests
{
	/// <summary>
	/// Reading this starts the bridge in a fresh world, as the first fact shows.
	/// </summary>
	static Adunion4Unity Ads { get { return Adunion4Unity.Instance; } }

	[Fact]
	public void StartUpInitsBothSdksAndCreatesTheHandlers()
	{
		var log = World.Fresh();
		_ = Ads;
		Assert.Contains("[ad sdk] init", log.ToString());
		Assert.Contains("[pay sdk] init", log.ToString());
		Assert.Same(AdVedioCallBack.Instance, GameObject.Find("AdVedioCallBack").GetComponent<AdVedioCallBack>());
		Assert.Same(AdPayCallback.Instance, GameObject.Find("PayCallback").GetComponent<AdPayCallback>());
	}

	[Fact]
	public void VideoResultPaysThePendingCallbackOnceAndOnlyForOne()
	{
		World.Fresh();
		int paid = 0;
		// A callback set after the request still runs, but only on the next frame.
		Ads.ShowVideoAd("18");
		AdVedioCallBack.Instance.SetCallback(() => paid++);
		Assert.Equal(0, paid);
		Host.Frame();
		Assert.Equal(1, paid);
		// The callback is used up once paid, so a later "1" pays nothing.
		AdVedioCallBack.Instance.handleResult("1");
		Assert.Equal(1, paid);

		AdVedioCallBack.Instance.SetCallback(() => paid++);
		// "0" and "" pay nothing and leave the callback pending for the next "1".
		AdVedioCallBack.Instance.handleResult("0");
		AdVedioCallBack.Instance.handleResult("");
		Assert.Equal(1, paid);
		AdVedioCallBack.Instance.handleResult("1");
		Assert.Equal(2, paid);
	}

	[Fact]
	public void FullScreenAdsShowAtOnceOrAfterTheDelayAndNeverWhenAdFree()
	{
		var log = World.Fresh();
		// AndroidFullAd shows at once; the other three show only after time passes, and
		// showDelayOver's ad shows as ad 12.
		World.Do("call Adunion4Unity AndroidFullAd 5", "call Adunion4Unity ShowFullScreenAd 7", "call Adunion4Unity FullScreenAndroid 9", "call AdVedioCallBack showDelayOver");
		Assert.Contains("full-screen ad 5", log.ToString());
		Assert.DoesNotContain("full-screen ad 7", log.ToString());
		Assert.DoesNotContain("full-screen ad 9", log.ToString());
		World.Do("wait 0.2");
		Assert.Contains("full-screen ad 7", log.ToString());
		Assert.Contains("full-screen ad 9", log.ToString());
		Assert.Contains("full-screen ad 12", log.ToString());

		// Once ad-free, stored as IS_ADS_FREE = 1, neither immediate nor delayed ads show.
		World.Do("call Adunion4Unity SetAdFree", "call Adunion4Unity AndroidFullAd 6", "call Adunion4Unity FullScreenAndroid 8", "wait 1");
		Assert.Equal(1, PlayerPrefs.GetInt("IS_ADS_FREE", 0));
		Assert.DoesNotContain("full-screen ad 6", log.ToString());
		Assert.DoesNotContain("full-screen ad 8", log.ToString());
	}

	[Fact]
	public void PauseAdAfterThreeSecondsWithoutTouchOnceAndRestartedByATouch()
	{
		var log = World.Fresh();
		// The touch at 2 s restarts the three-second count, so at 4 s nothing shows.
		World.Do("call Adunion4Unity CloseBanner", "call AdVedioCallBack stratPauseTimer", "wait 2", "touch 1 1", "wait 2");
		Assert.DoesNotContain("full-screen ad 11", log.ToString());
		World.Do("wait 1.2", "wait 5");
		// Split gives 2 parts, so ad 11 showed exactly once in the 3.2 s plus 5 s after the touch.
		Assert.Equal(2, log.ToString().Split("full-screen ad 11").Length);

		// Stopping the timer after 1 s keeps any second ad from showing.
		World.Do("call AdVedioCallBack stratPauseTimer", "wait 1", "call AdVedioCallBack stopPauseTimer", "wait 4");
		Assert.Equal(2, log.ToString().Split("full-screen ad 11").Length);
	}

	[Fact]
	public void VideoIconTouchedPlaysTheVideoAndUnlocksTheSkill()
	{
		var log = World.Fresh();
		World.Do("call Adunion4Unity ShowVideoIcon skill 14 100 100 200 100 true");
		Assert.True(AdVedioCallBack.Instance.isHideClick);
		// A touch at 150,150 lands on the icon: video 18 plays, Skill becomes 1, and isHideClick
		// is still true one second later but false 1.1 s after that.
		World.Do("touch 150 150", "wait 1");
		Assert.Contains("video 18 shown", log.ToString());
		Assert.Equal(1, PlayerPrefs.GetInt("Skill", 0));
		Assert.Contains("video icon hidden", log.ToString());
		Assert.True(AdVedioCallBack.Instance.isHideClick);
		World.Do("wait 1.1");
		Assert.False(AdVedioCallBack.Instance.isHideClick);
	}

	[Fact]
	public void TouchOutsideTheIconHidesItAndUnblocksClicksLater()
	{
		var log = World.Fresh();
		// A touch at 10,10 misses the icon: it hides with no video and no Party unlock, and
		// isHideClick clears within 2.1 s.
		World.Do("call Adunion4Unity ShowVideoIcon party 14 100 100 200 100 false", "touch 10 10");
		Assert.Equal("", Ads.curIconName);
		Assert.DoesNotContain("video 18", log.ToString());
		Assert.True(AdVedioCallBack.Instance.isHideClick);
		World.Do("wait 2.1");
		Assert.False(AdVedioCallBack.Instance.isHideClick);
		Assert.Equal(0, PlayerPrefs.GetInt("Party", 0));

		World.Do("call Adunion4Unity ShowVideoIcon", "touch 100 100", "call Adunion4Unity HiddenVideoIcon");
		Assert.False(AdVedioCallBack.Instance.isHideClick);
		Assert.Equal("", Ads.curIconName);
	}

	[Fact]
	public void PayAnswerReachesTheCallbackUnpaidUnlessTheTestPays()
	{
		var log = World.Fresh();
		string answer = null;
		_ = Ads;
		// The fake answers unpaid ("0") unless AnswerNextChargePaid came first.
		AdPayCallback.Instance.SetCallback(r => answer = r);
		World.Do("call Adunion4Unity Pay 3 gems");
		Assert.Contains("charge 3 gems: unpaid", log.ToString());
		Assert.Equal("0", answer);
		paycom.paynovoff.PayCallNovOff.AnswerNextChargePaid();
		World.Do("call Adunion4Unity Pay 4");
		Assert.Equal("1", answer);
	}

	[Fact]
	public void MessagesReachTheDevice()
	{
		var log = World.Fresh();
		World.Do("call Adunion4Unity ShowToast hi", "call Adunion4Unity Toast note", "call Adunion4Unity ShowVideoRewardDlg 10",
			"call Adunion4Unity ExitGame", "call Adunion4Unity FbShare", "call Adunion4Unity CloseBanner");
		// Each expected text matches the call at the same position above.
		foreach (string shown in new[] { "toast: hi", "alert dialog: note", "Gold: 10", "exit dialog: Are you sure exit game?", "share to Facebook", "Close banner" })
			Assert.Contains(shown, log.ToString());
	}

	[Fact]
	public void TextIsTranslatedWhereKnown()
	{
		World.Fresh();
		// Unknown strings come back unchanged; the lower-case dealText gave back even a known one
		// as is.
		Assert.Equal("法国", Ads.DealText("France"));
		Assert.Equal("2016欧洲杯", Ads.DealText("FRANCE 2016"));
		Assert.Equal("Nowhere", Ads.DealText("Nowhere"));
		Assert.Equal("聚会\n模式", Ads.DealText("PARTY MODE"));
		Assert.Equal("France", Ads.dealText("France"));
	}

	[Fact]
	public void SceneHelpersLogAndHideChildren()
	{
		var log = World.Fresh();
		GameObject root = new GameObject("Root");
		new GameObject("A").transform.SetParent(root.transform);
		new GameObject("B").transform.SetParent(root.transform);
		Ads.HideChildeByName(root, new[] { "B" });
		Assert.True(GameObject.Find("A").activeSelf);
		Assert.Null(GameObject.Find("B"));
		int before = log.ToString().Length;
		Ads.LogGOsChildsName(root);
		// The listing starts with the root's own name and leaves out the hidden B.
		Assert.Equal("+++ GameObject Root has childs as follow: \nRoot\nA" + Environment.NewLine, log.ToString().Substring(before));
		Ads.LogComponetsName(GameObject.Find("PayCallback"));
		Ads.plusLog(5);
		Assert.Contains("\nAdPayCallback", log.ToString());
		Assert.Contains("+++ 5", log.ToString());
	}

	[Fact]
	public void FakeServerTimeIsSecondsSince1970()
	{
		World.Fresh();
		// The expected count uses DateTime.Now, local time, within one second either way.
		Assert.InRange(Ads.getFakeServerTime() - (long)(DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds, -1, 1);
	}
}

using System;
using UnityEngine;
using UnityEngine.UI;

// A pushed menu with a header, texts and two buttons: each button closes it and runs its callback.
public class Dialog : Menu {
	public Text labelHeader;
	public Text labelTitle;
	public Text labelText;
	public Text labelButtonLeft;
	public Text labelButtonRight;
	public GameObject panelButtonLeft;
	public GameObject panelButtonRight;
	public Action onLeftButton;
	public Action onRightButton;

	public override void Awake() {
		base.Awake();
		panelButtonLeft.GetComponent<Button>().onClick.AddListener(() => Close(onLeftButton));
		panelButtonRight.GetComponent<Button>().onClick.AddListener(() => Close(onRightButton));
	}

	void Close(Action callback) {
		GameObject.Find("MenuManager").GetComponent<MenuManager>().CloseMenu(this);
		if (callback != null) {
			callback();
		}
	}
}

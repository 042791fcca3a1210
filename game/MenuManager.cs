using System.Collections.Generic;
using UnityEngine;

// Shows one menu at a time; a pushed menu (a dialog) shows over it until it is closed.
public class MenuManager : MonoBehaviour {
	public Menu shownMenu;
	public List<Menu> menusBelow = new List<Menu>();

	public void ShowMenu(Menu menu) {
		while (menusBelow.Count > 0) {
			CloseMenu(shownMenu);
		}
		if (shownMenu != null) {
			shownMenu.gameObject.SetActive(false);
		}
		Open(menu);
	}

	public void PushMenu(Menu menu) {
		menusBelow.Add(shownMenu);
		Open(menu);
	}

	public void CloseMenu(Menu menu) {
		Destroy(menu.gameObject);
		shownMenu = menusBelow[menusBelow.Count - 1];
		menusBelow.RemoveAt(menusBelow.Count - 1);
		shownMenu.OnMenuOpened();
	}

	void Open(Menu menu) {
		shownMenu = menu;
		menu.gameObject.SetActive(true);
		menu.OnMenuShow();
		menu.OnMenuOpened();
	}
}

// The season screen as its Unity scene holds it: the menu manager, the menus, the prefabs (under an inactive
// holder, so they don't wake) and the season menu, each field filled by the object named after it, the
// buttons wired. The SEASONS game mode is selected and the season menu shown.
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the objects by code that the scene would otherwise hold. Components are added while their
/// objects are still inactive, so their Awake waits until the object is shown, by which time Fill
/// has set their fields.
/// </summary>
public static class Scene
{
	public static void Build()
	{
		// Has no parent, so this is a root object, and it stays active so that
		// GameObject.Find("MenuManager") can reach it.
		MenuManager manager = Make(null, "MenuManager").gameObject.AddComponent<MenuManager>();
		// Both menus stay hidden. Each one only carries a button that shows the season menu.
		Menu[] menus = { Hidden("menuGameModeSelect").AddComponent<Menu>(), Hidden("menuGameSettings").AddComponent<Menu>() };
		Transform prefabs = Hidden("prefabs").transform;

		Transform node = Make(prefabs, "prefabSeasonNode");
		// Make returns the last object of the spec, so "LOCKED" goes into labelSeasonLocked.
		Make(node, "labelSeasonName:T imageSeasonLogo:I labelSeasonLocked:T").GetComponent<Text>().text = "LOCKED";
		Fill(node.gameObject.AddComponent<PanelSeasonNode>());
		node = Make(prefabs, "prefabTeamNode");
		// The inner Make returns buttonWatchVideo, so labelWatchVideo is made as its child.
		Make(Make(node, "labelTeamName:T imageTeamLogo:I buttonWatchVideo:B"), "labelWatchVideo:T").GetComponent<Text>().text = "WATCH VIDEO";
		Fill(node.gameObject.AddComponent<PanelTeamNode>());
		node = Make(prefabs, "prefabRoundTableEntry:I");
		node.gameObject.AddComponent<LayoutElement>();
		// Only panelHighlight, the last object of the spec, is made inactive.
		Make(node, "imageLogo:I labelTeam:T labelGames:T labelWin:T labelDraw:T labelLoss:T labelPoints:T imageRank:I panelHighlight:I").gameObject.SetActive(false);
		Fill(node.gameObject.AddComponent<PanelRoundTableEntry>());
		node = Make(prefabs, "prefabDialog");
		Make(Make(node, "labelHeader:T labelTitle:T labelText:T panelButtonLeft:B"), "labelButtonLeft:T");
		Make(Make(node, "panelButtonRight:B"), "labelButtonRight:T");
		Fill(node.gameObject.AddComponent<Dialog>());

		// Hidden until ShowMenu activates it, which is when its components wake.
		Transform m = Hidden("MenuGameModeSeason").transform;
		Make(m, "menuHeaderText:T buttonBack:B buttonOptions:B");
		Scroll(m, "scrollViewSeasons");
		Make(m, "labelTeamOrStatsBig:T labelTeamOrStatsSmall:T");
		Scroll(Make(m, "panelTeamSelect"), "scrollViewTeams");
		// The page panels are children of the scroll view's content object.
		Transform pages = Scroll(Make(m, "panelSeasonInfo"), "scrollViewSeasonInfo").content;
		Make(Make(Make(pages, "panelUnlockByVideo"), "labelWatchVideosLeft:T panelSeasonUnlockByVideoButton:B"), "labelUnlock:T").GetComponent<Text>().text = "WATCH VIDEO";
		Make(Make(pages, "panelSeasonComplete"), "labelSeasonCompleteTeamName:T imageSeasonCompleteTeamLogo:I labelSeasonCompleteResult:T imageSeasonCompleteTrophy:I");
		Make(Make(pages, "pabelSeasonStat"), "labelSeasonInfoStat:T imageSeasonInfoTeamLeftLogo:I labelSeasonInfoTeamLeftName:T labelSeasonInfoTeamLeftStat:T imageSeasonInfoTeamRightLogo:I labelSeasonInfoTeamRightName:T labelSeasonInfoTeamRightStat:T");
		Make(Make(pages, "pabelRoundTable"), "panelRoundTableContent");
		Transform knockout = Make(pages, "panelKnockOut");
		// The number of nodes in each bracket layer, 4+2+1+1+1+2+4 = 16, named
		// "PanelKnockoutNode.layer.n". This matches SeasonManager's nodesInLayer.
		int[] slots = { 4, 2, 1, 1, 1, 2, 4 };
		for (int layer = 0; layer < 7; layer++)
			for (int n = 0; n < slots[layer]; n++)
			{
				node = Make(knockout, "PanelKnockoutNode." + layer + "." + n + ":I");
				Make(node, "logoTeamLeft:I labelTeamLeft:T labelScore:T labelTeamRight:T logoTeamRight:I");
				Fill(node.gameObject.AddComponent<PanelKnockoutNode>());
			}
		Make(knockout, "panelKnockoutNodeFinalLogo:I");
		Make(Make(Make(pages, "panelSeasonOptions"), "panelSeasonResetButton:B"), "labelReset:T").GetComponent<Text>().text = "RESET SEASON";
		Make(Make(m, "buttonNext:B"), "buttonLabelNext:T");

		MenuGameModeSeason menu = m.gameObject.AddComponent<MenuGameModeSeason>();
		// Runs once every child object exists, so each field can find the object named after it.
		// The listeners below use these filled fields.
		Fill(menu);
		menu.buttonNext.onClick.AddListener(menu.OnNextClicked);
		Find(m, "buttonBack").GetComponent<Button>().onClick.AddListener(menu.OnBackClicked);
		Find(m, "buttonOptions").GetComponent<Button>().onClick.AddListener(menu.OnOptionsClicked);
		menu.panelSeasonUnlockByVideoButton.onClick.AddListener(menu.OnWatchVideoClicked);
		menu.panelSeasonResetButton.onClick.AddListener(menu.OnResetSeason);
		menu.scrollViewSeasonInfo.onSubmit.AddListener(menu.OnSeasonInfoSubmit);
		menu.scrollViewTeams.onSubmit.AddListener(menu.OnTeamSelectSubmit);
		foreach (Menu other in menus) Make(other.transform, "buttonSeasonMenu:B").GetComponent<Button>().onClick.AddListener(() => manager.ShowMenu(menu));

		// First throws if no game mode is titled "SEASONS". SeasonData.GameModes builds exactly
		// one with that title.
		GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition = GameEngineSingleton<PlayerProfile>.Instance.gameModeDefinitions.First(g => g.seasonsMenuTitle == "SEASONS");
		// Activates the season menu, which wakes its components, and then calls OnMenuShow and
		// OnMenuOpened.
		manager.ShowMenu(menu);
	}

	// Makes the objects that spec names under parent ("name", "name:T" with a Text, ":I" an Image,
	// ":B" a Button) and returns the last one.
	static Transform Make(Transform parent, string spec)
	{
		GameObject go = null;
		foreach (string[] item in spec.Split(' ').Select(s => s.Split(':')))
		{
			go = new GameObject(item[0]);
			go.transform.SetParent(parent);
			if (item.Length > 1) go.AddComponent(item[1] == "T" ? typeof(Text) : item[1] == "I" ? typeof(Image) : typeof(Button));
		}
		return go.transform;
	}

	static GameObject Hidden(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	static GameEngineSnapScrollView Scroll(Transform parent, string name)
	{
		Transform view = Make(parent, name);
		GameEngineSnapScrollView scroll = view.gameObject.AddComponent<GameEngineSnapScrollView>();
		// The scroll view's pages go under this child named "content".
		scroll.content = Make(view, "content");
		return scroll;
	}

	// The object named name under root, else anywhere in the scene (inactive ones too).
	static GameObject Find(Component root, string name)
	{
		// Objects under root come first in the sequence, so they win over objects of the same name
		// elsewhere in the scene.
		return Host.Tree(root.gameObject).Concat(Host.Scene()).FirstOrDefault(g => g.name == name);
	}

	// Fills each empty public field that the inspector shows with the object named after it (a sprite is made).
	static void Fill(Component c)
	{
		// Only fields typed as a UnityEngine.Object that are still null and not marked
		// HideInInspector are filled.
		foreach (FieldInfo f in c.GetType().GetFields().Where(f => typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(c) == null && f.GetCustomAttribute<HideInInspector>() == null))
		{
			GameObject go = Find(c, f.Name);
			// A Sprite field gets a new Sprite named after the field, whether or not an object has
			// that name.
			if (f.FieldType == typeof(Sprite)) f.SetValue(c, new Sprite { name = f.Name });
			else if (go != null) f.SetValue(c, f.FieldType == typeof(GameObject) ? go : go.GetComponents<Component>().First(f.FieldType.IsInstanceOfType));
		}
	}
}

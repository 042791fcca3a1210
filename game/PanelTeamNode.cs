using System;
using UnityEngine;
using UnityEngine.UI;

// A page of the team scroller: the team and, while it is locked, the button that unlocks it by a video.
public class PanelTeamNode : MonoBehaviour {
	public GameModeDefinition gameMode;
	public SeasonDefinition season;
	public TeamDefinition teamDefinition;
	public Text labelTeamName;
	public Image imageTeamLogo;
	public Button buttonWatchVideo;
	public Action onWatchVideoClicked;

	void Awake() {
		buttonWatchVideo.onClick.AddListener(() => {
			if (onWatchVideoClicked != null) {
				onWatchVideoClicked();
			}
		});
	}

	public void UpdateWatchVideo(bool immediate, bool animated) {
		labelTeamName.text = teamDefinition.nameTeam;
		imageTeamLogo.sprite = teamDefinition.logo;
		buttonWatchVideo.gameObject.SetActive(teamDefinition.RequiresVideoWatchToUnlock(true, false));
	}
}

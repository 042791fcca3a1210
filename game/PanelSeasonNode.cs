using UnityEngine;
using UnityEngine.UI;

// A page of the season scroller: the season's name and logo, and whether it is locked.
public class PanelSeasonNode : MonoBehaviour {
	public SeasonDefinition seasonDefinition;
	public Text labelSeasonName;
	public Image imageSeasonLogo;
	public Text labelSeasonLocked;

	void Update() {
		labelSeasonName.text = seasonDefinition.seasonName;
		imageSeasonLogo.sprite = seasonDefinition.spriteLogo;
		labelSeasonLocked.gameObject.SetActive(seasonDefinition.IsLocked());
	}
}

using UnityEngine;
using UnityEngine.UI;

// A tie of the knockout bracket.
public class PanelKnockoutNode : MonoBehaviour {
	public Image logoTeamLeft;
	public Image logoTeamRight;
	public Text labelTeamLeft;
	public Text labelTeamRight;
	public Text labelScore;
}

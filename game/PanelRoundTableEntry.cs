/*
 * Only holds the UI elements of one table row; it has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

// A row of the season table.
public class PanelRoundTableEntry : MonoBehaviour {
	public Image imageLogo;
	public Text labelTeam;
	public Text labelGames;
	public Text labelWin;
	public Text labelLoss;
	public Text labelDraw;
	public Text labelPoints;
	public Image imageRank;
	public Image panelHighlight;
}

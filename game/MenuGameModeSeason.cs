/*
 * Drives a game mode's season menu, which has a snap-scrolling list of seasons, a team picker for
 * seasons not yet started, and a standings table, knockout bracket and next-match summary for
 * seasons already running. Page changes in the three scroll views write the selected season, team
 * and info page into fields; choosing a season calls RebuildSeason, which picks one of three
 * states (locked behind videos, running, not started) and switches panels, labels and controller
 * navigation to match. VerifySelection runs after each selection change and decides whether Next
 * can be pressed. State is shared through the PlayerProfile and SeasonManager singletons:
 * BuildSeasonInfo writes selectedTeam1, selectedTeam2 and homeMatch, and the table and bracket
 * builders then read them. OnNextClicked stores the running flag, last season and team, and then
 * either starts the season or opens game settings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Hooks into Menu's lifecycle; Awake, OnMenuShow and OnMenuOpened each run the base implementation
/// before their own work.
/// </summary>
public class MenuGameModeSeason : Menu
{
    /// <summary>
    /// Menu that OnBackClicked returns to.
    /// </summary>
    public Menu menuGameModeSelect;
    /// <summary>
    /// Found by scene lookup in Awake; used to show other menus and to push the reset dialog.
    /// </summary>
    MenuManager menuManager;
    public Text menuHeaderText;
    public PanelSeasonNode prefabSeasonNode;
    public PanelTeamNode prefabTeamNode;
    /// <summary>
    /// Written by OnSeasonSelected from the current season page; most builders below read it
    /// without a null check, so they expect a season page to have been chosen.
    /// </summary>
    [HideInInspector]
    public SeasonDefinition selectedSeason;
    /// <summary>
    /// Set in two ways: by OnTeamSelected when a team page is scrolled to, and by BuildSeasonInfo,
    /// which replaces it with the team stored for a running season.
    /// </summary>
    [HideInInspector]
    public TeamDefinition selectedTeam;
    [HideInInspector]
    public PanelSeasonNode selectedSeasonNode;
    /// <summary>
    /// Kept so that OnTeamSelectSubmit can forward a submit to this node's watch-video button.
    /// </summary>
    [HideInInspector]
    public PanelTeamNode selectedTeamNode;

    /// <summary>
    /// Each of these three views raises onPageChange, which Awake routes to the matching selection
    /// handler.
    /// </summary>
    public GameEngineSnapScrollView scrollViewSeasons;
    public GameEngineSnapScrollView scrollViewTeams;
    public GameEngineSnapScrollView scrollViewSeasonInfo;
    public Button buttonNext;
    public Text buttonLabelNext;
    /// <summary>
    /// The big and small labels are filled in together by RebuildSeason with a per-state caption,
    /// such as "TEAM" over "SELECT".
    /// </summary>
    public Text labelTeamOrStatsBig;
    public Text labelTeamOrStatsSmall;

    /// <summary>
    /// Opened by OnNextClicked once the selected season is already running.
    /// </summary>
    public Menu menuGameSettings;


    

    /// <summary>
    /// RebuildSeason switches these panels on and off as groups; only one of panelTeamSelect and
    /// panelSeasonInfo is active in each state.
    /// </summary>
    public Transform panelTeamSelect;
    public Transform panelSeasonInfo;
    public Transform pabelRoundTable;
    public Transform pabelSeasonStat;
    public Transform panelSeasonOptions;
    public Transform panelUnlockByVideo;
    public Transform panelKnockOut;
    public Transform panelSeasonComplete;

    public Text labelSeasonInfoStat;
    public Text labelSeasonInfoTeamLeftStat;
    public Text labelSeasonInfoTeamRightStat;
    public Text labelSeasonInfoTeamLeftName;
    public Text labelSeasonInfoTeamRightName;
    public Image imageSeasonInfoTeamLeftLogo;
    public Image imageSeasonInfoTeamRightLogo;

    public Text labelSeasonCompleteResult;
    public Image imageSeasonCompleteTrophy;
    public Image imageSeasonCompleteTeamLogo;
    public Text labelSeasonCompleteTeamName;

    public Sprite spriteTrophyGold;
    public Sprite spriteTrophySilver;
    public Sprite spriteTrophyBronze;

    /// <summary>
    /// Arrows shown in the standings only after round 2; up is tinted green and down red.
    /// </summary>
    public Sprite spriteRankUp;
    public Sprite spriteRankDown;

    public Text labelWatchVideosLeft;


    public Transform panelRoundTableContent;
    public PanelRoundTableEntry prefabRoundTableEntry;

    /// <summary>
    /// Pressed by code through OnSeasonInfoSubmit when the matching info page is current.
    /// </summary>
    public Button panelSeasonUnlockByVideoButton;
    public Button panelSeasonResetButton;

    /// <summary>
    /// Last page reported by scrollViewSeasonInfo; OnSeasonInfoSubmit compares it to known panels
    /// to decide which button to trigger.
    /// </summary>
    public Transform selectedSeasonInfoPanel;


    /// <summary>
    /// May be left unset; BuildKnockout skips it when null.
    /// </summary>
    public Image panelKnockoutNodeFinalLogo;

    /// <summary>
    /// Prefab copied for each reset confirmation in OnResetSeason.
    /// </summary>
    public Dialog prefabDialog;


    public override void Awake()
    {
        base.Awake();

        // Needs a GameObject named "MenuManager" with a MenuManager component in the scene;
        // without one, the GetComponent call fails here.
        menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();

        // Subscribed once per Awake, so each page change in these views updates the selection
        // fields from then on.
        scrollViewSeasons.onPageChange += OnSeasonSelected;
        scrollViewTeams.onPageChange += OnTeamSelected;
        scrollViewSeasonInfo.onPageChange += OnSeasonInfoPanelSelected;

        

    }

    public override void OnMenuShow()
    {
        base.OnMenuShow();


        // The header uses the current game mode's seasons title in upper case, so the same menu
        // serves several game modes.
        menuHeaderText.text = GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.seasonsMenuTitle.ToUpper();


        // build the season nodes



        GameEngineMisc.DestroyChildGameObjects(scrollViewSeasons.content);

        // Sort orders this list in place with string.Compare on seasonName, so the profile's own
        // list stays sorted after the menu is shown.
        List<SeasonDefinition> seasonDefinitions = GameEngineSingleton<PlayerProfile>.Instance.seasonDefinitions;

        seasonDefinitions.Sort(delegate (SeasonDefinition x, SeasonDefinition y)
        {
            return string.Compare(x.seasonName, y.seasonName);
        });


        // idx counts only nodes actually created, so idxSelected is a page index in the scroll
        // view; e.g. with seasons A, B, C, where B is filtered out and C was played last,
        // idxSelected ends at 1. It stays 0 when no match is found.
        int idxSelected = 0;
        int idx = 0;
        foreach (SeasonDefinition seasonDefinition in seasonDefinitions)
        {
            bool found = false;

            // A null filter shows every season; otherwise seasons are matched by name and any
            // season not in the filter is skipped before a node is made.
            if (GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.filterSeasons != null)
            {
                foreach (SeasonDefinition seasonDefinitionTmp in GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.filterSeasons)
                {
                    if (seasonDefinitionTmp.seasonName == seasonDefinition.seasonName)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    continue;
                }
            }

            PanelSeasonNode newNode = (GameObject.Instantiate(prefabSeasonNode.gameObject) as GameObject).GetComponent<PanelSeasonNode>();
            newNode.seasonDefinition = seasonDefinition;
            // Passing false keeps the prefab's local layout values instead of keeping its world
            // position under the new parent.
            newNode.transform.SetParent(scrollViewSeasons.content, false);


            if (seasonDefinition.seasonName == GameEngineSingleton<PlayerProfile>.Instance.GetLastPlayedSeason(GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition))
            {
                idxSelected = idx;
            }

            idx ++;
        }

        // Page positions are rebuilt from the new children before scrolling, so the index computed
        // above points at the right node.
        scrollViewSeasons.RebuildContent();

        scrollViewSeasons.ScrollTo(idxSelected);

        // Sets Next's interactable state from whatever season and team are selected now.
        VerifySelection();
    }

    public override void OnMenuOpened()
    {
        base.OnMenuOpened();

        // Focus moves to Next only when it can be pressed; otherwise the input focus is left where
        // it is.
        if (buttonNext.interactable)
        {
            GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = buttonNext.gameObject;
        }
    }


    /// <summary>
    /// Replaces the team picker's pages with one node per team of selectedSeason, sorted by name
    /// and scrolled to the first. With no season, the picker is left empty. Each node carries the
    /// game mode and season so it can show its own video-lock state, and its watch-video click is
    /// routed to OnWatchVideoUnlockTeam.
    /// </summary>
    public void BuildTeamNodes()
    {
        // first remove all entries
        GameEngineMisc.DestroyChildGameObjects(scrollViewTeams.content);

        if (selectedSeason == null)
            return;

        // sort the teams
        List<TeamDefinition> teams = selectedSeason.teams;

        // Like the season sort, this reorders the season's team list itself.
        teams.Sort(delegate (TeamDefinition x, TeamDefinition y)
        {
            return string.Compare(x.nameTeam, y.nameTeam);
        });


        foreach (TeamDefinition teamDefinition in teams)
        {
            PanelTeamNode newNode = (GameObject.Instantiate( prefabTeamNode.gameObject) as GameObject).GetComponent<PanelTeamNode>();
            newNode.gameMode = GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition;
            newNode.season = selectedSeason;
            newNode.teamDefinition = teamDefinition;

            newNode.transform.SetParent(scrollViewTeams.content, false);

            // Each node refreshes its watch-video state once when built; after a video reward,
            // OnRewardedInterstitialCompleteUnlockTeam calls it with the other flag pair.
            newNode.UpdateWatchVideo(true, false);


            newNode.onWatchVideoClicked = OnWatchVideoUnlockTeam;

        }


        scrollViewTeams.RebuildContent();
        scrollViewTeams.ScrollTo(0);
    }

    /// <summary>
    /// Fills the standings panel with one row per team in the order SeasonManager returns. For
    /// group seasons (isEM), a header row goes before every fourth team, and ranks restart at 1 in
    /// each group. It reads selectedTeam1 and selectedTeam2 from the profile, so BuildSeasonInfo
    /// must set them first; selectedTeam1 must not be null.
    /// </summary>
    public void BuildRoundTable()
    {
        GameEngineMisc.DestroyChildGameObjects(panelRoundTableContent);

		// sort the season
        List<TeamDefinition> teams; 
        bool hasGroups = selectedSeason.isEM;
        int groupindex = -1; //first team of a group
        if (hasGroups)
        {//sort groups
            teams = GameEngineSingleton<SeasonManager>.Instance.sortSeasonEM(selectedSeason, selectedTeam, ref groupindex);
        }
        else
        {
            teams = GameEngineSingleton<SeasonManager>.Instance.sortSeason(selectedSeason, selectedTeam);
        }
        // Movement arrows appear only once the stored round is above 2; before that, no rank
        // comparison is shown.
        bool showRelativeChange = (GameEngineSingleton<SeasonManager>.Instance.loadSeasonValue(selectedSeason, SeasonManager.StorageKey.SeasonRound) > 2);

        
        int rank = 1;
        int index = 0;
        int currgroup = 1;
        PanelRoundTableEntry groupEntry;
        foreach (TeamDefinition team in teams)
        {
            //------ test if new group is reached and we need to make a group entry
            if (hasGroups && index++ % 4 == 0)
            {
                groupEntry = (GameObject.Instantiate(prefabRoundTableEntry.gameObject) as GameObject).GetComponent<PanelRoundTableEntry>();

                // The header reuses the row prefab, then is slimmed to 30 height with no
                // background sprite, logo, stats or rank icon, so only the group name shows.
                groupEntry.GetComponent<Image>().sprite = null;
                
                groupEntry.GetComponent<LayoutElement>().minHeight = 30;
                groupEntry.GetComponent<LayoutElement>().preferredHeight = 30;
                groupEntry.imageLogo.enabled = false;

                groupEntry.labelTeam.text = "GROUP " + currgroup++;
                groupEntry.labelGames.text = string.Empty;
                groupEntry.labelWin.text = string.Empty;
                groupEntry.labelLoss.text = string.Empty;
                groupEntry.labelDraw.text = string.Empty;
                groupEntry.labelPoints.text = string.Empty;

                groupEntry.transform.SetParent(panelRoundTableContent, false);
                groupEntry.imageRank.enabled = false;
                // Restarting the rank makes ranks count within each group and not over the whole
                // list.
                rank = 1;
            }

            //------------- make team row
            PanelRoundTableEntry newEntry = (GameObject.Instantiate(prefabRoundTableEntry.gameObject) as GameObject).GetComponent<PanelRoundTableEntry>();
            newEntry.imageLogo.sprite = team.logo;
            // Ranks 1 to 9 get two leading spaces so the names line up with two-digit ranks, e.g.
            // "  3. Name" against "10. Name".
            newEntry.labelTeam.text = (rank > 9 ? "" : "  ") + rank + ". " + team.nameTeam;
            // rank rises after each team row, so rank is the team's position within its group (or
            // in the whole table without groups).
            rank++;
            newEntry.labelGames.text = team.games.ToString();
            newEntry.labelWin.text = team.won.ToString();
            newEntry.labelLoss.text = team.lost.ToString();
            newEntry.labelDraw.text = team.draws.ToString();
            newEntry.labelPoints.text = team.points.ToString();


            // change ++
            if (showRelativeChange && team.rankRelative > 0)
            {
                newEntry.imageRank.enabled = true;
                newEntry.imageRank.sprite = spriteRankUp;
                newEntry.imageRank.color = Color.green;
            }
            else if (showRelativeChange && team.rankRelative < 0)
            {
                newEntry.imageRank.enabled = true;
                newEntry.imageRank.sprite = spriteRankDown;
                newEntry.imageRank.color = Color.red;
            }
            else
            {
                // The icon is cleared explicitly because the prefab row may carry its own sprite.
                newEntry.imageRank.enabled = false;
                newEntry.imageRank.sprite = null;
            }

            newEntry.transform.SetParent(panelRoundTableContent, false);

            // The player's team row is tinted a translucent yellow.
            if (team.nameTeam == GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.nameTeam)
            {
                newEntry.panelHighlight.gameObject.SetActive(true);
                newEntry.panelHighlight.GetComponent<Image>().color = new Color(200.0f / 255.0f, 200.0f / 255.0f, 88.0f / 255.0f, 100.0f / 255.0f);

                
            }
            // The upcoming opponent is tinted red only outside the knockout phase; selectedTeam2
            // may be null, and that is checked first.
            if (GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2 != null && team.nameTeam == GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2.nameTeam && !GameEngineSingleton<SeasonManager>.Instance.isKOPhase(selectedSeason, selectedTeam))
            {
                newEntry.panelHighlight.gameObject.SetActive(true);
                newEntry.panelHighlight.GetComponent<Image>().color = new Color(206.0f / 255.0f, 88.0f / 255.0f, 90.0f / 255.0f, 100.0f / 255.0f);

                
            }

        }
    }

    

    /// <summary>
    /// Fills the bracket's fixed knockout nodes, found by name as
    /// "PanelKnockoutNode.&lt;layer&gt;.&lt;index&gt;", e.g. "PanelKnockoutNode.0.3". Names not in
    /// the scene are skipped. Team data is loaded only while the player's team is in the knockout
    /// phase; otherwise every node is shown empty and greyed out.
    /// </summary>
    public void BuildKnockout()
    {
        bool flagOnKO = GameEngineSingleton<SeasonManager>.Instance.isKOPhase(selectedSeason, GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1);

        TeamDefinition tdL = null;
        TeamDefinition tdR = null;
        int scoreL = 0;
        int scoreR = 0;
        string matchstr = string.Empty;

        SeasonManager sm = GameEngineSingleton<SeasonManager>.Instance;  //just to save space in code below

        // Gives how many nodes each of the seven layers has, left to right; the loops visit 15
        // names in all.
        int[] maxnodechildren = new int[7] { 4, 2, 1, 1, 1, 2, 4 };
        for (int layer = 0; layer<7;layer++)             //iterate though a season KO layers   (left-right)
            for (int nodeindex = 0; nodeindex < maxnodechildren[layer]; nodeindex++) // iterate all nodes in a layer
            {                                             //get gameobject for this body-node
                GameObject nodex = GameObject.Find("PanelKnockoutNode." + layer + "." + nodeindex);
                if (nodex == null) continue;
                PanelKnockoutNode pkn = nodex.GetComponent<PanelKnockoutNode>();

                // The teams are reset for every node so that a node is never filled from the
                // previous node. The scores are overwritten only by loadSeasonKO, so outside the
                // knockout phase they keep their starting 0.
                tdL = null;
                tdR = null;
                if (flagOnKO)
                {
                    sm.loadSeasonKO(selectedSeason, layer, nodeindex, out tdL, out tdR, out scoreL, out scoreR);
                    matchstr = sm.loadSeasonKOscores(selectedSeason, layer, nodeindex);
                }


                //####   LEFT side UI

                pkn.logoTeamLeft.enabled = false;
                pkn.labelTeamLeft.enabled = false;

                if (tdL != null)
                {
                    pkn.logoTeamLeft.enabled = true;
                    pkn.labelTeamLeft.enabled = true;
                    pkn.logoTeamLeft.sprite = tdL.logo;
                    pkn.labelTeamLeft.text = tdL.nameShort;
                }

                pkn.logoTeamRight.enabled = false;
                pkn.labelTeamRight.enabled = false;

                //####   RIGHT side UI
                if (tdR != null)
                {
                    pkn.logoTeamRight.enabled = true;
                    pkn.labelTeamRight.enabled = true;
                    pkn.logoTeamRight.sprite = tdR.logo;
                    pkn.labelTeamRight.text = tdR.nameShort;
                }

                //####  Match Score UI

                bool flagmatchdone = false;
                // A node with no teams on either side is cleared and marked for the grey tint.
                if (tdL == null && tdR == null)
                {
                    pkn.labelScore.text = string.Empty;
                    flagmatchdone = true; // also to grey out
                }
                else
                {
                    // A 0 : 0 score is taken as not yet played.
                    if (scoreL == 0 && scoreR == 0) // not played yet
                    {
                        pkn.labelScore.text = "upcoming...";
                    }
                    else
                    {
                        // With single-match ties (KoBestof 1), only the match string is shown;
                        // otherwise the series score comes first, e.g. "2 : 1(" followed by the
                        // match string and ")".
                        if (selectedSeason.KoBestof == 1)
                        { 
                            pkn.labelScore.text = string.Empty + matchstr;
                        }
                        else
                        {
                            pkn.labelScore.text = string.Empty + scoreL + " : " + scoreR + "(" + matchstr + ")";
                        }
                    }

                }
                // The check against the selected team comes first, so a node with the player's
                // team is tinted light yellow; empty nodes go translucent grey and all others
                // white.
                pkn.GetComponent<Image>().color = (tdL == selectedTeam || tdR == selectedTeam) ? new Color(1.0f, 1.0f, 0.627451f, 1.0f) :
                    (flagmatchdone ? new Color(0.627451f, 0.627451f, 0.627451f, 0.78431374f) : Color.white);
            }

        if (panelKnockoutNodeFinalLogo != null)     //final logo
        {
            panelKnockoutNodeFinalLogo.sprite = selectedSeason.spriteLogo;
        }
    }

    /// <summary>
    /// Resolves the player's team for a running season from the profile, then asks SeasonManager
    /// for the next opponent and whether it is a home match, and writes all three into
    /// PlayerProfile. It builds the standings and bracket after those writes because both read
    /// selectedTeam1 and selectedTeam2. The match summary is filled only while the season is
    /// unfinished, showing the two teams and either the knockout caption or the round and each
    /// side's rank and points.
    /// </summary>
    public void BuildSeasonInfo()
    {
        bool isLeftTeamPlaying = true;
        // This overwrites selectedTeam, so for a running season the stored team replaces whatever
        // the team picker last held.
        selectedTeam = GameEngineSingleton<PlayerProfile>.Instance.GetTeamByUniqueId(GameEngineSingleton<PlayerProfile>.Instance.GetSeasonTeam(selectedSeason, GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition));
        GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1 = selectedTeam;
        // getOpponent sets isLeftTeamPlaying through ref, which becomes the home/away flag on the
        // next line.
        GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2 = GameEngineSingleton<SeasonManager>.Instance.getOpponent(selectedSeason, selectedTeam, ref isLeftTeamPlaying);
        GameEngineSingleton<PlayerProfile>.Instance.homeMatch = isLeftTeamPlaying;  //flag that sets the next match home/away

        

        BuildRoundTable();
        BuildKnockout();
        if (!GameEngineSingleton<SeasonManager>.Instance.isSeasonFinished(selectedSeason))
        {// team left always select team 
            imageSeasonInfoTeamLeftLogo.sprite = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.logo;
            imageSeasonInfoTeamRightLogo.sprite = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2.logo;
            labelSeasonInfoTeamLeftName.text = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.nameTeam;
            labelSeasonInfoTeamRightName.text = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2.nameTeam;

            if (GameEngineSingleton<SeasonManager>.Instance.isKOPhase(selectedSeason, 
                   GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1 ))
            {
                labelSeasonInfoStat.text = "Knock Out Phase";
                labelSeasonInfoTeamLeftStat.gameObject.SetActive(false);
                labelSeasonInfoTeamRightStat.gameObject.SetActive(false);
            }
            else
            {
                // Reads like "Round 3 / 10": the stored round over the season's total rounds.
                labelSeasonInfoStat.text = "Round " + GameEngineSingleton<SeasonManager>.Instance.loadSeasonValue(selectedSeason, SeasonManager.StorageKey.SeasonRound) + " / " + selectedSeason.rounds;

                // Each side reads like "Rank 2 , 15 points", taken from the stored current rank
                // and points for that team in this season.
                labelSeasonInfoTeamLeftStat.text = "Rank "+ GameEngineSingleton<SeasonManager>.Instance.loadSeasonTeamValue(selectedSeason, GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1, SeasonManager.StorageKey.SeasonRankCurrent) + " , " +
                                                    GameEngineSingleton<SeasonManager>.Instance.loadSeasonTeamValue(selectedSeason, GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1, SeasonManager.StorageKey.SeasonPoints) + " points";

                labelSeasonInfoTeamRightStat.text = "Rank " + GameEngineSingleton<SeasonManager>.Instance.loadSeasonTeamValue(selectedSeason, GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2, SeasonManager.StorageKey.SeasonRankCurrent) + " , " +
                                                    GameEngineSingleton<SeasonManager>.Instance.loadSeasonTeamValue(selectedSeason, GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2, SeasonManager.StorageKey.SeasonPoints) + " points";
                labelSeasonInfoTeamLeftStat.gameObject.SetActive(true);
                labelSeasonInfoTeamRightStat.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Reads the team from the page scroll view reports; the page must carry a PanelTeamNode.
    /// </summary>
    public void OnTeamSelected(int index, Transform selectedPage)
    {
        selectedTeamNode = selectedPage.GetComponent<PanelTeamNode>();
        selectedTeam = selectedPage.GetComponent<PanelTeamNode>().teamDefinition;
        VerifySelection();
    }

    /// <summary>
    /// Selecting a season page redraws the whole right side for that season through RebuildSeason.
    /// </summary>
    public void OnSeasonSelected(int index, Transform selectedPage) 
    {
        selectedSeasonNode = selectedPage.GetComponent<PanelSeasonNode>();
        selectedSeason = selectedPage.GetComponent<PanelSeasonNode>().seasonDefinition;

        RebuildSeason();
        

    }

    /// <summary>
    /// Shows one of three states for selectedSeason: locked behind videos, running (standings,
    /// bracket, match info or the finished result), or not started (team picker). It sets the
    /// panels, the Next label and the state captions. It ends with VerifySelection so Next matches
    /// the new state. Callers must have set selectedSeason.
    /// </summary>
    public void RebuildSeason()
    {
        // set navigation
        Navigation navigation = scrollViewSeasons.GetComponent<Selectable>().navigation;
        navigation.selectOnRight = scrollViewSeasonInfo.GetComponent<Selectable>();
        scrollViewSeasons.GetComponent<Selectable>().navigation = navigation;

        navigation = buttonNext.GetComponent<Selectable>().navigation;
        navigation.selectOnDown = scrollViewSeasonInfo.GetComponent<Selectable>();
        buttonNext.GetComponent<Selectable>().navigation = navigation;

        if (selectedSeason.RequiresVideoWatchToUnlock())
        {
            // show panel to unlock season by watching a video

            panelSeasonInfo.gameObject.SetActive(true);
            panelTeamSelect.gameObject.SetActive(false);

            panelUnlockByVideo.gameObject.SetActive(true);
            pabelSeasonStat.gameObject.SetActive(false);
            pabelRoundTable.gameObject.SetActive(false);
            panelKnockOut.gameObject.SetActive(false);
            panelSeasonComplete.gameObject.SetActive(false);
            panelSeasonOptions.gameObject.SetActive(false);

            buttonLabelNext.text = "CONTINUE";
            labelTeamOrStatsBig.text = "VIDEO";
            labelTeamOrStatsSmall.text = "WATCH";

            int videosToWatchLeft = selectedSeason.GetVideosToWatchLeft();


            // Plural suffix by count: 1 gives "WATCH 1 VIDEO TO UNLOCK THIS SEASON", 3 gives
            // "WATCH 3 VIDEOS TO UNLOCK THIS SEASON".
            labelWatchVideosLeft.text = "WATCH " + videosToWatchLeft + " VIDEO" + (videosToWatchLeft == 1 ? "" : "S") + " TO UNLOCK THIS SEASON";



            // Rebuilt after the panel switches so the info view pages match the panels now active.
            scrollViewSeasonInfo.RebuildContent();
            scrollViewSeasonInfo.ScrollTo(0);

        }
        else if (GameEngineSingleton<PlayerProfile>.Instance.IsSeasonRunning(selectedSeason))
        {
            // show round table
            panelSeasonInfo.gameObject.SetActive(true);
            panelTeamSelect.gameObject.SetActive(false);

            panelUnlockByVideo.gameObject.SetActive(false);
            // The standings and bracket panels are shown only when the season has a round-robin
            // part or knockout phase, respectively.
            pabelRoundTable.gameObject.SetActive(GameEngineSingleton<SeasonManager>.Instance.hasSeasonGotRoundRobin(selectedSeason));
            panelKnockOut.gameObject.SetActive(GameEngineSingleton<SeasonManager>.Instance.hasSeasonGotKOphase(selectedSeason));
            panelSeasonOptions.gameObject.SetActive(true);

            
            // Runs before the finished check below, so the profile's team fields are current for
            // the result panel.
            BuildSeasonInfo();

            if (GameEngineSingleton<SeasonManager>.Instance.isSeasonFinished(selectedSeason))
            {
                panelSeasonComplete.gameObject.SetActive(true);
                pabelSeasonStat.gameObject.SetActive(false);
                buttonLabelNext.text = "FINISHED";

                string qualifier = string.Empty;
                // result is a placing: 1, 2 and 3 choose gold, silver and bronze trophies below,
                // and any other value hides the trophy. The qualifier text is shown as given.
                int result = GameEngineSingleton<SeasonManager>.Instance.GetSeasonResult(selectedSeason, out qualifier);

                labelSeasonCompleteResult.text = qualifier;

                if (selectedSeasonNode != null)
                {
                    selectedSeasonNode.seasonDefinition = selectedSeason;
                }

                if (GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1 != null)
                {
                    imageSeasonCompleteTeamLogo.sprite = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.logo;
                    labelSeasonCompleteTeamName.text = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.nameTeam;
                }

                // trophy update
                if (result >= 1 && result <= 3)
                {
                    imageSeasonCompleteTrophy.gameObject.SetActive(true);

                    switch (result)
                    {
                        case 1:
                            imageSeasonCompleteTrophy.sprite = spriteTrophyGold;
                            break;
                        case 2:
                            imageSeasonCompleteTrophy.sprite = spriteTrophySilver;
                            break;
                        case 3:
                            imageSeasonCompleteTrophy.sprite = spriteTrophyBronze;
                            break;
                    }
                }
                else
                {
                    imageSeasonCompleteTrophy.gameObject.SetActive(false);
                }

                scrollViewSeasonInfo.RebuildContent();
                scrollViewSeasonInfo.ScrollTo(0);
                
            }
            else
            {
                // Pages are rebuilt before the phase-based scroll so the index refers to the
                // panels active now.
                scrollViewSeasonInfo.RebuildContent();

                // check if restarting season and we are on KO yet...

                // SCROLL TO NOT GET KO LAYER ON SCREEN
                if (GameEngineSingleton<SeasonManager>.Instance.isKOPhase(selectedSeason, GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1))
                {
                    // In the knockout phase, the view scrolls to page 2 when the season has rounds
                    // and to page 1 when it has none; outside the knockout phase it scrolls to
                    // page 1.
                    if (selectedSeason.rounds > 0)
                    {
                        scrollViewSeasonInfo.ScrollTo(2);
                    }
                    else
                    {
                        scrollViewSeasonInfo.ScrollTo(1);
                    }
                }
                else
                {
                    scrollViewSeasonInfo.ScrollTo(1);
                }

                panelSeasonComplete.gameObject.SetActive(false);
                buttonLabelNext.text = "CONTINUE";
                // The stats panel is shown only for an unfinished season, in place of the result
                // panel.
                pabelSeasonStat.gameObject.SetActive(true);

            }

            labelTeamOrStatsBig.text = "ACTIVE SEASON";
            labelTeamOrStatsSmall.text = string.Empty;

        }
        else
        {
            // show team select panel

            buttonLabelNext.text = "START SEASON";

            // set navigation
            navigation = scrollViewSeasons.GetComponent<Selectable>().navigation;
            navigation.selectOnRight = scrollViewTeams.GetComponent<Selectable>();
            scrollViewSeasons.GetComponent<Selectable>().navigation = navigation;

            navigation = buttonNext.GetComponent<Selectable>().navigation;
            navigation.selectOnDown = scrollViewTeams.GetComponent<Selectable>();
            buttonNext.GetComponent<Selectable>().navigation = navigation;


            panelSeasonInfo.gameObject.SetActive(false);
            panelTeamSelect.gameObject.SetActive(true);

            panelUnlockByVideo.gameObject.SetActive(false);
            pabelSeasonStat.gameObject.SetActive(false);
            pabelRoundTable.gameObject.SetActive(false);
            panelKnockOut.gameObject.SetActive(false);
            panelSeasonOptions.gameObject.SetActive(false);
            panelSeasonComplete.gameObject.SetActive(false);

            labelTeamOrStatsBig.text = "TEAM";
            labelTeamOrStatsSmall.text = "SELECT";
                // build list of teams

            BuildTeamNodes();
        }

        VerifySelection();
    }

    /// <summary>
    /// Next is disabled when the season or team is missing, the season is locked, the team still
    /// needs videos, or the season is finished; otherwise it is enabled. For running seasons, the
    /// team checked is the stored one written by BuildSeasonInfo.
    /// </summary>
    void VerifySelection()
    {
        if ((selectedTeam == null) || (selectedSeason == null) || selectedSeason.IsLocked() || selectedTeam.RequiresVideoWatchToUnlock(true, false))
        {
            buttonNext.interactable = false;
            return;
        }
        else if (GameEngineSingleton<SeasonManager>.Instance.isSeasonFinished(selectedSeason))
        {
            buttonNext.interactable = false;
            return;
        }

        // default action
        buttonNext.interactable = true;
    }

    // 0.0.3 start game here
    public void OnNextClicked()
    {

        // A finished season cannot be continued, matching the disabled Next from VerifySelection.
        if (GameEngineSingleton<SeasonManager>.Instance.isSeasonFinished(selectedSeason))
        {
            return;
        }

        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        // The running flag is read before SetSeasonRunning sets it, so the first press starts the
        // season and shows its info, and a later press goes to game settings.
        bool isSeasonRunning = GameEngineSingleton<PlayerProfile>.Instance.IsSeasonRunning(selectedSeason);    // initflow
        GameEngineSingleton<PlayerProfile>.Instance.SetSeasonRunning(selectedSeason, true);
        GameEngineSingleton<PlayerProfile>.Instance.SetLastPlayedSeason(selectedSeason, GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition);       // initflow
        // The season, last-played entry and team are stored before branching, so RebuildSeason
        // below can load the team back through BuildSeasonInfo.
        GameEngineSingleton<PlayerProfile>.Instance.SetSeasonTeam(selectedSeason, GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition, selectedTeam);  // initflow



        if (isSeasonRunning)
        {
            // game settings will bring us to play club, i.e. match-day!

            // set player and opponent team
            GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1 = selectedTeam;

            GameEngineSingleton<PlayerProfile>.Instance.demo = false;
            // Stores this menu's GameObject name so play can come back here after the match.
            GameEngineSingleton<PlayerProfile>.Instance.returnToMenuAfterGame = name;

            // save the current season into the game mode for easy reference
            GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.seasonDefinition = selectedSeason;

            SaveSelection();

            menuManager.ShowMenu(menuGameSettings);
        }
        else
        {
            // The season now counts as running, so this redraw moves from the team picker to the
            // season info state.
            RebuildSeason();

            SaveSelection();

            // scroll season info panel to left
            scrollViewSeasonInfo.RebuildContent();
            // Scrolls to the first info page after a fresh rebuild and gives it input focus, so a
            // controller user lands on the new season.
            scrollViewSeasonInfo.ScrollTo(0, true);

            // select info panel
            GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = scrollViewSeasonInfo.gameObject;
        }


    }

    // 0.0.3 cancel selection here
    public void OnBackClicked()
    {
        SaveSelection();
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        menuManager.ShowMenu(menuGameModeSelect);
    }

    public void OnOptionsClicked()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
    }

    public void SaveSelection()
    {

    }


    // Reset a season --  if a season should be resetted...
    public void OnResetSeason()
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        // Each reset makes a new dialog from the prefab; labels and callbacks are set before
        // PushMenu shows it.
        Dialog dialog = (GameObject.Instantiate(prefabDialog.gameObject) as GameObject).GetComponent<Dialog>();

        // set the links and texts before pushing it!
        dialog.labelHeader.text = "RESET SEASON";

        dialog.labelButtonLeft.text = "Cancel";
        dialog.labelButtonRight.text = "Reset";
        dialog.labelTitle.text = "Please confirm that you want to reset this season!";
        dialog.labelText.text = string.Empty;

        dialog.onRightButton = OnResetSeasonConfirm;

        dialog.onLeftButton = OnResetSeasonCancel;
        // The Reset button starts focused, so a single submit confirms.
        dialog.initialSelectedGameObject = dialog.panelButtonRight;


        menuManager.PushMenu(dialog);

        return;
    }

    public void OnResetSeasonConfirm()
    {
        // The reset is saved at once, then the view is redrawn so the panels reflect the cleared
        // season.
        GameEngineSingleton<PlayerProfile>.Instance.ResetSeason(selectedSeason);

        GameEngineSingleton<GameEngineStorage>.Instance.Save();

        this.RebuildSeason();

        // Focus goes to whichever view the rebuild left active: season info if shown, otherwise
        // the team picker.
        if (scrollViewSeasonInfo.gameObject.active)
        {
            GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = scrollViewSeasonInfo.gameObject;
        }
        else
        {
            GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = scrollViewTeams.gameObject;
        }
    }

    public void OnResetSeasonCancel()
    {

    }

    public void OnRewardedInterstitialComplete()
    {
        if (selectedSeason == null)
            return;

        // Adds one watched video to the season, then redraws, so the remaining count drops or the
        // season unlocks.
        selectedSeason.IncWatchedVideos();

        this.RebuildSeason();

        if (scrollViewSeasonInfo.gameObject.active)
        {
            GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = scrollViewSeasonInfo.gameObject;
        }
        else
        {
            GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = scrollViewTeams.gameObject;
        }
    }

    public void OnRewardedInterstitialCompleteUnlockTeam()
    {
        if (selectedSeason == null)
            return;

        if (selectedTeam == null)
            return;

        // Counts a watched video toward the selected team's unlock.
        selectedTeam.IncWatchedVideos();


        // Finds the first node whose team has the same short name and refreshes only its video
        // state, without rebuilding the list.
        foreach (Transform panel in scrollViewTeams.content)
        {
            if(panel.GetComponent<PanelTeamNode>().teamDefinition.nameShort == selectedTeam.nameShort)
            {
                panel.GetComponent<PanelTeamNode>().UpdateWatchVideo(false, true);
                break;
            }
		}    


        // Rechecked because unlocking the team can make Next pressable.
        VerifySelection();
    }

    public void OnWatchVideoUnlockTeam()
    {
		UnityEngine.Debug.Log("MenuGameModeSeason.OnWatchVideoUnlockTeam--1111111111111");
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        // Passes the team-unlock reward handler to the ads singleton.
        GameEngineSingleton<GameEngineAds>.Instance.ShowRewardedVideo(OnRewardedInterstitialCompleteUnlockTeam);

        OnRewardedInterstitialCompleteUnlockTeam();
    }
    public void OnWatchVideoClicked()
    {
        // show the video ad
		UnityEngine.Debug.Log("MenuGameModeSeason.OnWatchVideoClicked--2222222222222");
		// Shows a video ad and registers a callback that plays the click sound and passes the
		// season reward handler to the ads singleton.
		Adunion4Unity.Instance.ShowVideoAd("18");

        //register the callback function
        AdVedioCallBack.Instance.SetCallback(()=>{
            GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

            GameEngineSingleton<GameEngineAds>.Instance.ShowRewardedVideo(OnRewardedInterstitialComplete);

            OnRewardedInterstitialComplete();
        });


    }

    void OnWatchVideoConfirmed(bool confirmed)
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        GameEngineSingleton<GameEngineAds>.Instance.ShowRewardedVideo(OnRewardedInterstitialComplete);

        OnRewardedInterstitialComplete();
    }

    
    
    /// <summary>
    /// Settles the current match by simulation without playing it. index is cast to Game.Team as
    /// the winner, and the score is 3 : 0 when index is 1, 0 : 3 when index is 2, and 0 : 0
    /// otherwise. selectedTeam1 and selectedTeam2 come from the last BuildSeasonInfo. The view is
    /// then redrawn, and focus goes back to the info scroll view.
    /// </summary>
    public void Simulate ( int index )
    {
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        
        GameEngineSingleton<SeasonManager>.Instance.simuRound(selectedSeason,
            GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1,
            GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2,(Game.Team)index,index == 1 ? 3 : 0, index == 2 ? 3 : 0);
        



        RebuildSeason();

        GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = scrollViewSeasonInfo.gameObject;
        
    }

    /// <summary>
    /// Records the current info page for OnSeasonInfoSubmit.
    /// </summary>
    public void OnSeasonInfoPanelSelected(int index, Transform selectedPage)
    {
        selectedSeasonInfoPanel = selectedPage;
    }

    /// <summary>
    /// Forwards a submit on the info view to the button of the current page: the unlock page
    /// triggers the unlock button, and the options page triggers reset. Other pages ignore it.
    /// </summary>
    public void OnSeasonInfoSubmit()
    {
        if (selectedSeasonInfoPanel == panelUnlockByVideo.transform)
        {
            ExecuteEvents.Execute(panelSeasonUnlockByVideoButton.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.submitHandler);
        }
        else if (selectedSeasonInfoPanel == panelSeasonOptions.transform)
        {
            ExecuteEvents.Execute(panelSeasonResetButton.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.submitHandler);
        }
    }

    /// <summary>
    /// On the team picker, a submit acts only for a team still locked behind videos, by triggering
    /// that node's watch-video button; unlocked teams do nothing here.
    /// </summary>
    public void OnTeamSelectSubmit()
    {
        if ((selectedTeam == null) || (selectedTeamNode == null))
        {
            return;
        }

        if (selectedTeam.RequiresVideoWatchToUnlock(true, false))
        {
            ExecuteEvents.Execute(selectedTeamNode.buttonWatchVideo.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.submitHandler);
        }

    }
}

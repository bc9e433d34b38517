/*
 * Shows the signed-in player's name, rank and score beside a leaderboard list loaded through Play
 * Games Services. Start subscribes to the score-loaded event, then either requests the scores at
 * once or signs in first and lets HandlePlayerAuthenticated make the same request.
 * HandleScoresLoaded rebuilds the whole list on each result, and one coroutine per row downloads
 * its avatar afterwards. Buttons raise Done or Back for the screen's owner, or load the main menu
 * scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OthersRankings : MonoBehaviour, IView {
  public event Action Done;
  public event Action Back;

  private PlayerStatistics playerStatistics;

  private UILabel nameLabel;
  private UILabel scoreLabel;
  private UILabel rankNumberLabel;

  public GameObject listItemPrefab;
  private UIGrid rankingList;

  private string leaderboardId;
  /// <summary>
  /// Maps each row's playerId to its row object; emptied and refilled on every score result.
  /// </summary>
  private Dictionary<string, GameObject> leaderboardItems;

  void Start() {
    UIEventListener.Get(transform.Find("Cover/statisticsbutton").gameObject).onClick += StatisticsButtonClick;
    UIEventListener.Get(transform.Find("Cover/archivebutton").gameObject).onClick += ArchiveButtonClick;
    UIEventListener.Get(transform.Find("Cover/menubutton").gameObject).onClick += MenuButtonClick;

    nameLabel = transform.Find("Cover/Player Name").GetComponent<UILabel>();
    rankNumberLabel = transform.Find("Cover/Player Rank Number").GetComponent<UILabel>();
    scoreLabel = transform.Find("Cover/Player Score Amount").GetComponent<UILabel>();

    rankingList = transform.Find("RankingsPanel/List").GetComponent<UIGrid>();
    leaderboardItems = new Dictionary<string, GameObject>();

    // Subscribed before any request is made, so a result that arrives quickly is not missed.
    GPGManager.loadScoresSucceededEvent += HandleScoresLoaded;
    if (!PlayGameServices.isSignedIn()) {
      GPGManager.authenticationSucceededEvent += HandlePlayerAuthenticated;
      PlayGameServices.authenticate();
    } else {
      nameLabel.text = PlayGameServices.getLocalPlayerInfo().name;
      PlayGameServices.loadScoresForLeaderboard("CgkI6qbAhOwWEAIQNQ", GPGLeaderboardTimeScope.AllTime, false, false);
    }
  }

  /// <summary>
  /// The GPGManager events outlive this view, so the handlers must be detached or a destroyed view
  /// would still receive scores or a later sign-in.
  /// </summary>
  void OnDestroy() {
    GPGManager.loadScoresSucceededEvent -= HandleScoresLoaded;
    GPGManager.authenticationSucceededEvent -= HandlePlayerAuthenticated;
  }

  void HandlePlayerAuthenticated(string userId) {
    // Detaches itself first, so only the first sign-in after this view opens triggers a load.
    GPGManager.authenticationSucceededEvent -= HandlePlayerAuthenticated;
    nameLabel.text = PlayGameServices.getLocalPlayerInfo().name;
    PlayGameServices.loadScoresForLeaderboard("CgkI6qbAhOwWEAIQNQ", GPGLeaderboardTimeScope.AllTime, false, false);
  }

  void HandleScoresLoaded(List<GPGScore> gpgScores) {
    leaderboardItems.Clear();

    GPGPlayerInfo info = PlayGameServices.getLocalPlayerInfo();

    // Old rows are removed before new ones are added, so the list holds only this result.
    foreach (Transform child in rankingList.transform) {
      Destroy(child.gameObject);
    }

    foreach (GPGScore gpgScore in gpgScores) {
      GameObject item = NGUITools.AddChild(rankingList.gameObject, listItemPrefab);
      leaderboardItems.Add(gpgScore.playerId, item);

      UILabel rank = item.transform.Find("Top").GetComponent<UILabel>();
      rank.text = gpgScore.formattedRank;

      UILabel name = item.transform.Find("Name").GetComponent<UILabel>();
      name.text = gpgScore.displayName;

      UILabel score = item.transform.Find("Score").GetComponent<UILabel>();
      score.text = gpgScore.formattedScore;

      UISprite friendIcon = item.transform.Find("Friend Icon").GetComponent<UISprite>();
      NGUITools.SetActive(friendIcon.gameObject, false);
      // The delegate captures this iteration's item, so each downloaded texture lands on its own
      // row even though downloads can finish in any order.
      StartCoroutine(LoadTexture(gpgScore.avatarUrl, delegate(Texture2D texture) {
        UITexture avatar = item.transform.Find("Image").GetComponent<UITexture>();
        avatar.mainTexture = texture;
      }));

      // Only the local player's own entry fills the cover labels; if the result does not include
      // it, they keep their earlier text.
      if (gpgScore.playerId == info.playerId) {
        rankNumberLabel.text = gpgScore.formattedRank;
        scoreLabel.text = gpgScore.formattedScore;
      }
    }

    rankingList.Reposition();
  }

  IEnumerator LoadTexture(string url, Action<Texture2D> callback) {
    WWW www = new WWW(url);
    // Yielding the WWW object suspends the coroutine until the download ends.
    yield return www;
    callback(www.texture);
  }

  /// <summary>
  /// Statistics opens through Done and archive through Back; the menu button bypasses both events
  /// and loads the FirstMenu scene directly.
  /// </summary>
  void StatisticsButtonClick(GameObject go) {
    if (Done != null) {
      Done();
    }
  }

  void ArchiveButtonClick(GameObject go) {
    if (Back != null) {
      Back();
    }
  }

  void MenuButtonClick(GameObject go) {
    Application.LoadLevel("FirstMenu");
  }
}

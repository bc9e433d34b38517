/*
 * Start parses three JSON arrays from the assigned text assets into nation, unit and command
 * definition arrays, which the three linear lookups at the end search. It then finds the labels
 * and panel and starts ShowTotalStatistics; a nation button stops whatever display coroutine is
 * running and starts ShowNationStatistics instead. Both display coroutines follow one sequence:
 * clear the list, sum saved statistics through LoadStatistics and AddCounts, fill the summary
 * labels in ShowCounts, fade the panel in, add one row per known unit or command id, then count
 * the score label up. Sign-in only updates the player name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

/// <summary>
/// Statistics screen: shows the battles, wins, losses, battle points won per enemy unit type and
/// commands issued that OnlineSummary saved, either for one nation or across all nations, and lists
/// per-unit and per-command counts with an animated score.
/// </summary>
public class OthersStatistics : MonoBehaviour, IView {
  public event Action Done;
  public event Action Back;

  /// <summary>
  /// Each must hold a JSON array of objects; Start reads them with as List&lt;object&gt;, so any
  /// other top-level value leaves null and the Count call throws.
  /// </summary>
  public TextAsset unitDefinitionJson;
  public TextAsset commandDefinitionJson;
  public TextAsset nationDefinitionJson;

  public GameObject listItemPrefab;

  private UILabel nameLabel;
  private UILabel scoreLabel;
  private UILabel battlesLabel;
  private UILabel victoriesLabel;
  private UILabel defeatsLabel;
  private UILabel playtimeLabel;
  private UILabel infantryLabel;
  private UILabel tanksLabel;
  private UILabel destroyerLabel;
  private UILabel commandsLabel;

  private UILabel summaryLabel;

  private UIDraggablePanel statsPanel;
  private UIGrid statsList;
  private UIStretch statsListBackground;

  /// <summary>
  /// Filled once in Start; every definition lookup depends on them, so nothing may use the lookups
  /// before Start runs.
  /// </summary>
  private NationDefinition[] nationDefinitions;
  private UnitDefinition[] unitDefinitions;
  private CommandDefinition[] commandDefinitions;

  void Awake() {
    if (!PlayGameServices.isSignedIn()) {
      PlayGameServices.authenticate();
    }
  }

  void Start() {
    List<object> nationDefinitionsRaw = Json.Deserialize(nationDefinitionJson.text) as List<object>;
    nationDefinitions = new NationDefinition[nationDefinitionsRaw.Count];
    for (int i = 0; i < nationDefinitions.Length; i++) {
      nationDefinitions[i] = new NationDefinition(nationDefinitionsRaw[i] as Dictionary<string, object>);
    }

    List<object> unitDefinitionsRaw = Json.Deserialize(unitDefinitionJson.text) as List<object>;
    unitDefinitions = new UnitDefinition[unitDefinitionsRaw.Count];
    for (int i = 0; i < unitDefinitions.Length; i++) {
      unitDefinitions[i] = new UnitDefinition(unitDefinitionsRaw[i] as Dictionary<string, object>);
    }

    List<object> commandDefinitionsRaw = Json.Deserialize(commandDefinitionJson.text) as List<object>;
    commandDefinitions = new CommandDefinition[commandDefinitionsRaw.Count];
    for (int i = 0; i < commandDefinitions.Length; i++) {
      commandDefinitions[i] = new CommandDefinition(commandDefinitionsRaw[i] as Dictionary<string, object>);
    }

    // Archive raises Done; back and rankings both raise Back; menu loads the FirstMenu scene; the
    // three nation buttons switch what is displayed.
    UIEventListener.Get(transform.Find("archivebutton").gameObject).onClick += ArchiveButtonClick;
    UIEventListener.Get(transform.Find("rankingsbutton").gameObject).onClick += RankingsButtonClick;
    UIEventListener.Get(transform.Find("menubutton").gameObject).onClick += MenuButtonClick;
    UIEventListener.Get(transform.Find("backbutton").gameObject).onClick += BackButtonClick;
    UIEventListener.Get(transform.Find("gebutton").gameObject).onClick += GermanButtonClick;
    UIEventListener.Get(transform.Find("usbutton").gameObject).onClick += UsaButtonClick;
    UIEventListener.Get(transform.Find("totalbutton").gameObject).onClick += TotalButtonClick;

    nameLabel = transform.Find("Player Name").GetComponent<UILabel>();
    scoreLabel = transform.Find("Player Score Amount").GetComponent<UILabel>();

    summaryLabel = transform.Find("Summary Type Label").GetComponent<UILabel>();

    battlesLabel = transform.Find("Battles Amount").GetComponent<UILabel>();
    victoriesLabel = transform.Find("Victories Amount").GetComponent<UILabel>();
    defeatsLabel = transform.Find("Defeats Amount").GetComponent<UILabel>();
    playtimeLabel = transform.Find("Time Amount").GetComponent<UILabel>();
    infantryLabel = transform.Find("Infantry Amount").GetComponent<UILabel>();
    tanksLabel = transform.Find("Tanks Amount").GetComponent<UILabel>();
    destroyerLabel = transform.Find("Tankdestroyer Amount").GetComponent<UILabel>();
    commandsLabel = transform.Find("Commands Amount").GetComponent<UILabel>();

    statsPanel = transform.Find("StatsPanel").GetComponent<UIDraggablePanel>();
    statsList = statsPanel.transform.Find("List").GetComponent<UIGrid>();
    statsListBackground = statsPanel.transform.Find("Background").GetComponent<UIStretch>();

    // StartCoroutine runs ShowTotalStatistics up to its first yield within this call, so
    // ShowCounts writes the labels found above right away; the definitions and labels must be
    // ready before this line.
    StartCoroutine(ShowTotalStatistics());

    if (!PlayGameServices.isSignedIn()) {
      // The handler detaches itself, so only the first successful sign-in fills the name.
      GPGManager.authenticationSucceededEvent += HandlePlayerAuthenticated;
      PlayGameServices.authenticate();
    } else {
      nameLabel.text = PlayGameServices.getLocalPlayerInfo().name;
    }
  }

  // The sign-in event outlives this view; a later sign-in must not reach a destroyed one.
  void OnDestroy() {
    GPGManager.authenticationSucceededEvent -= HandlePlayerAuthenticated;
  }

  void HandlePlayerAuthenticated(string userId) {
    GPGManager.authenticationSucceededEvent -= HandlePlayerAuthenticated;
    nameLabel.text = PlayGameServices.getLocalPlayerInfo().name;
  }

  /// <summary>
  /// Takes a definition only to look it up again by its nation code; a code missing from
  /// nationDefinitions logs an error and ends the coroutine without touching the list.
  /// </summary>
  IEnumerator ShowNationStatistics(NationDefinition nation) {
    NationDefinition? nationDefinition = GetNationDefinitionByNation(nation.nation);
    if (nationDefinition == null) {
      Debug.LogError("No definition for nation with id '" + nation.nation + "'");
      yield break;
    }

    // Destroy is deferred to the end of the frame, so each row is unparented first: that drops
    // childCount so this loop can end, and keeps the dying row out of the grid's next layout.
    // Moving it to y -100 takes it away from the list for the rest of the frame.
    while (statsList.transform.childCount != 0) {
      GameObject go = statsList.transform.GetChild(0).gameObject;
      go.transform.parent = null;
      go.transform.position = new Vector3(0, -100, 0);
      Destroy(go);
    }

    // One definition passes through LoadStatistics' params array, so a single nation gives that
    // nation's own totals.
    PlayerStatistics statistics = LoadStatistics(nationDefinition.Value);

    ShowCounts(statistics);

    scoreLabel.text = "0";
    // Fades the panel in by 0.05 per frame, about 20 frames from 0; Clamp01 caps any overshoot at
    // exactly 1 so the != test ends. The rows are not built yet at this point.
    while (statsPanel.GetComponent<UIPanel>().alpha != 1f) {
      statsPanel.GetComponent<UIPanel>().alpha = Mathf.Clamp01(statsPanel.GetComponent<UIPanel>().alpha + 0.05f);
      yield return null;
    }

    // The score shown is battle points only; unit and command counts do not add to it.
    double totalScore = statistics.battlepoints;

    // Ids with no unit definition are logged and skipped, so they get no row; ShowCounts skips
    // them the same way.
    foreach (KeyValuePair<ushort, uint> pair in statistics.unitsDestroyed) {
      UnitDefinition? unitDefinition = GetUnitDefinitionById(pair.Key);
      if (unitDefinition == null) {
        Debug.LogError("Unknown Unit Definition Key '" + pair.Key + "'");
        continue;
      }

      // Each row is a prefab copy under the list, with Icon, Name and Amount children found by
      // name; a prefab without any of them makes this throw.
      GameObject textEntity = NGUITools.AddChild(statsList.gameObject, listItemPrefab);
      UISprite icon = textEntity.transform.Find("Icon").GetComponent<UISprite>();
      UILabel nameLabel = textEntity.transform.Find("Name").GetComponent<UILabel>();
      UILabel amount = textEntity.transform.Find("Amount").GetComponent<UILabel>();

      // The sprite is looked up by the unit's prefab name behind a Unit Icons/ prefix.
      icon.spriteName = "Unit Icons/" + unitDefinition.Value.prefab;
      nameLabel.text = unitDefinition.Value.name;
      amount.text = pair.Value.ToString();
    }

    // Commands follow the same pattern as units, with their own definitions and a Command Icons/
    // prefix; an unknown id is logged and gets no row.
    foreach (KeyValuePair<ushort, uint> pair in statistics.commandsDeployed) {
      CommandDefinition? commandDefinition = GetCommandDefinitionById(pair.Key);
      if (commandDefinition == null) {
        Debug.LogError("Unknown Commad Definition Key '" + pair.Key + "'");
        continue;
      }

      GameObject textEntity = NGUITools.AddChild(statsList.gameObject, listItemPrefab);
      UISprite icon = textEntity.transform.Find("Icon").GetComponent<UISprite>();
      UILabel nameLabel = textEntity.transform.Find("Name").GetComponent<UILabel>();
      UILabel amount = textEntity.transform.Find("Amount").GetComponent<UILabel>();

      icon.spriteName = "Command Icons/" + commandDefinition.Value.prefab;
      nameLabel.text = commandDefinition.Value.name;
      amount.text = pair.Value.ToString();
    }

    // repositionNow makes the grid lay out the new rows on its next update rather than at once.
    statsPanel.gameObject.SetActive(true);
    statsList.repositionNow = true;

    while (statsPanel.GetComponent<UIPanel>().alpha != 1f) {
      // The score counts up with the fade: at alpha 0.5 and a total of 1234.4 it shows 617. When
      // alpha is already 1 the loop never runs and the line below shows the total.
      scoreLabel.text = Mathf.FloorToInt(statsPanel.GetComponent<UIPanel>().alpha * (float)Math.Round(totalScore, 2)).ToString();
      statsPanel.GetComponent<UIPanel>().alpha = Mathf.Clamp01(statsPanel.GetComponent<UIPanel>().alpha + 0.05f);
      yield return null;
    }
    // Rounding to two places and then flooring shows whole points only: 1234.56 becomes 1234.
    scoreLabel.text = Mathf.FloorToInt((float)Math.Round(totalScore, 2)).ToString();
  }

  /// <summary>
  /// Same as ShowNationStatistics, but summed over every nation.
  /// </summary>
  IEnumerator ShowTotalStatistics() {
    while (statsList.transform.childCount != 0) {
      GameObject go = statsList.transform.GetChild(0).gameObject;
      go.transform.parent = null;
      go.transform.position = new Vector3(0, -100, 0);
      Destroy(go);
    }

    // All loaded definitions are summed, so an empty nation list gives zeros everywhere and no
    // rows.
    PlayerStatistics statistics = LoadStatistics(nationDefinitions);

    ShowCounts(statistics);

    scoreLabel.text = "0";
    while (statsPanel.GetComponent<UIPanel>().alpha != 1f) {
      statsPanel.GetComponent<UIPanel>().alpha = Mathf.Clamp01(statsPanel.GetComponent<UIPanel>().alpha + 0.05f);
      yield return null;
    }

    double totalScore = statistics.battlepoints;

    // One row per unit destroyed, with the nations' counts summed: both sides of an online duel may
    // play the same nation, so one unit id can be in several nations' files.
    foreach (KeyValuePair<ushort, uint> pair in statistics.unitsDestroyed) {
      UnitDefinition? unitDefinition = GetUnitDefinitionById(pair.Key);
      if (unitDefinition == null) {
        Debug.LogError("Unknown Unit Definition Key '" + pair.Key + "'");
        continue;
      }

      GameObject textEntity = NGUITools.AddChild(statsList.gameObject, listItemPrefab);
      UISprite icon = textEntity.transform.Find("Icon").GetComponent<UISprite>();
      UILabel nameLabel = textEntity.transform.Find("Name").GetComponent<UILabel>();
      UILabel amount = textEntity.transform.Find("Amount").GetComponent<UILabel>();

      icon.spriteName = "Unit Icons/" + unitDefinition.Value.prefab;
      nameLabel.text = unitDefinition.Value.name;
      amount.text = pair.Value.ToString();
    }

    foreach (KeyValuePair<ushort, uint> pair in statistics.commandsDeployed) {
      CommandDefinition? commandDefinition = GetCommandDefinitionById(pair.Key);
      if (commandDefinition == null) {
        Debug.LogError("Unknown Commad Definition Key '" + pair.Key + "'");
        continue;
      }

      GameObject textEntity = NGUITools.AddChild(statsList.gameObject, listItemPrefab);
      UISprite icon = textEntity.transform.Find("Icon").GetComponent<UISprite>();
      UILabel nameLabel = textEntity.transform.Find("Name").GetComponent<UILabel>();
      UILabel amount = textEntity.transform.Find("Amount").GetComponent<UILabel>();

      icon.spriteName = "Command Icons/" + commandDefinition.Value.prefab;
      nameLabel.text = commandDefinition.Value.name;
      amount.text = pair.Value.ToString();
    }

    statsPanel.gameObject.SetActive(true);
    statsList.repositionNow = true;

    while (statsPanel.GetComponent<UIPanel>().alpha != 1f) {
      scoreLabel.text = Mathf.FloorToInt(statsPanel.GetComponent<UIPanel>().alpha * (float)Math.Round(totalScore, 2)).ToString();
      statsPanel.GetComponent<UIPanel>().alpha = Mathf.Clamp01(statsPanel.GetComponent<UIPanel>().alpha + 0.05f);
      yield return null;
    }
    scoreLabel.text = Mathf.FloorToInt((float)Math.Round(totalScore, 2)).ToString();
  }

  /// <summary>
  /// Takes seconds and rounds to whole minutes: 5460 s gives 91 min, shown as "01h 31min". Hours
  /// are not wrapped, so values above 99 simply show more digits.
  /// </summary>
  string formatTime(double time) {
    // Math.Round rounds halves to even, so 90 s and 150 s both give 2 min. Both parts come from
    // the same rounded minute count, so 3599 s rounds to 60 min and shows 01h 00min rather than
    // 00h 60min.
    int minutes = (int)Math.Round(time / 60) % 60;
    int hours = (int)Math.Round(time / 60) / 60;

    return string.Format("{0:00}h {1:00}min", hours, minutes);
  }

  void BackButtonClick(GameObject go) {
    if (Back != null) {
      Back();
    }
  }

  void ArchiveButtonClick(GameObject go) {
    if (Done != null) {
      Done();
    }
  }

  void RankingsButtonClick(GameObject go) {
    if (Back != null) {
      Back();
    }
  }

  void MenuButtonClick(GameObject go) {
    Application.LoadLevel("FirstMenu");
  }

  void GermanButtonClick(GameObject go) {
    summaryLabel.text = "German Summary";
    // A view still fading in would add its rows to the new one's.
    StopAllCoroutines();
    // The cast needs a GE definition; with none it throws InvalidOperationException before the
    // coroutine starts, after the label has already changed.
    StartCoroutine(ShowNationStatistics((NationDefinition)GetNationDefinitionByNation("GE")));
  }

  void UsaButtonClick(GameObject go) {
    summaryLabel.text = "U.S.A Summary";
    StopAllCoroutines();
    StartCoroutine(ShowNationStatistics((NationDefinition)GetNationDefinitionByNation("US")));
  }

  void TotalButtonClick(GameObject go) {
    StopAllCoroutines();
    StartCoroutine(ShowTotalStatistics());
  }

  // Fills the summary labels from the saved statistics.
  void ShowCounts(PlayerStatistics statistics) {
    uint battles = statistics.battles;
    uint victories = statistics.wins;
    uint defeats = statistics.losses;
    uint infantryBattlePoints = 0;
    uint tanksBattlePoints = 0;
    uint tankDestroyerBattlePoints = 0;
    uint commandsIssued = 0;
    // Battle points won per kind of enemy unit destroyed: count times the unit's battle points,
    // e.g. 3 kills of a unit worth 20 add 60.
    foreach (KeyValuePair<ushort, uint> pair in statistics.unitsDestroyed) {
      UnitDefinition? unitDefinition = GetUnitDefinitionById(pair.Key);
      if (unitDefinition == null) {
        Debug.LogError("Unknown Unit Definition Key '" + pair.Key + "'");
        continue;
      }

      // Infantry and Stationary types share the infantry total; every other type counts as a tank
      // unless its typename contains destroyer in any letter case, e.g. Tank Destroyer goes to the
      // third total.
      if (unitDefinition.Value.type == "Infantry" || unitDefinition.Value.type == "Stationary") {
        infantryBattlePoints += pair.Value * unitDefinition.Value.battlepoints;
      } else if (unitDefinition.Value.typename.IndexOf("destroyer", StringComparison.OrdinalIgnoreCase) < 0) {
        tanksBattlePoints += pair.Value * unitDefinition.Value.battlepoints;
      } else {
        tankDestroyerBattlePoints += pair.Value * unitDefinition.Value.battlepoints;
      }
    }

    // Commands add up uses, not points: 2 of one command and 3 of another show 5.
    foreach (KeyValuePair<ushort, uint> pair in statistics.commandsDeployed) {
      commandsIssued += pair.Value;
    }

    // Every summary label is overwritten here, so switching views leaves nothing from the previous
    // one.
    battlesLabel.text = battles.ToString();
    victoriesLabel.text = victories.ToString();
    defeatsLabel.text = defeats.ToString();
    playtimeLabel.text = formatTime(statistics.timeplayed);
    infantryLabel.text = infantryBattlePoints.ToString();
    tanksLabel.text = tanksBattlePoints.ToString();
    destroyerLabel.text = tankDestroyerBattlePoints.ToString();
    commandsLabel.text = commandsIssued.ToString();
  }

  // The statistics OnlineSummary saved for these nations (one file each), summed.
  PlayerStatistics LoadStatistics(params NationDefinition[] nations) {
    // The running sum starts from a default nation definition and is never loaded itself; only the
    // passed nations' saved data contributes.
    PlayerStatistics sum = new PlayerStatistics(default(NationDefinition));
    foreach (NationDefinition nation in nations) {
      PlayerStatistics saved = new PlayerStatistics(nation);
      saved.load();
      sum.battlepoints += saved.battlepoints;
      sum.battles += saved.battles;
      sum.wins += saved.wins;
      sum.losses += saved.losses;
      sum.timeplayed += saved.timeplayed;
      AddCounts(sum.unitsDestroyed, saved.unitsDestroyed);
      AddCounts(sum.commandsDeployed, saved.commandsDeployed);
    }
    return sum;
  }

  void AddCounts(Dictionary<ushort, uint> sum, Dictionary<ushort, uint> counts) {
    // TryGetValue leaves amount at 0 for a new key, so new ids start at their own count: {5:2}
    // plus {5:3, 7:1} gives {5:5, 7:1}.
    foreach (KeyValuePair<ushort, uint> pair in counts) {
      uint amount;
      sum.TryGetValue(pair.Key, out amount);
      sum[pair.Key] = amount + pair.Value;
    }
  }

  /// <summary>
  /// Linear search; the first definition with a matching code wins, and no match returns null,
  /// which callers either check or cast.
  /// </summary>
  public NationDefinition? GetNationDefinitionByNation(string nation) {
    for (int i = 0; i < nationDefinitions.Length; i++) {
      NationDefinition def = nationDefinitions[i];
      if (def.nation == nation) {
        return def;
      }
    }
    return null;
  }

  /// <summary>
  /// Same search by numeric id; duplicate ids in the JSON resolve to the first entry.
  /// </summary>
  public UnitDefinition? GetUnitDefinitionById(ushort id) {
    for (int i = 0; i < unitDefinitions.Length; i++) {
      UnitDefinition def = unitDefinitions[i];
      if (def.id == id) {
        return def;
      }
    }
    return null;
  }

  public CommandDefinition? GetCommandDefinitionById(ushort id) {
    for (int i = 0; i < commandDefinitions.Length; i++) {
      CommandDefinition def = commandDefinitions[i];
      if (def.id == id) {
        return def;
      }
    }
    return null;
  }
}

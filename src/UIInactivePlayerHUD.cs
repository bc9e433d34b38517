/*
 * Drives one player's battle point bar: when the point total changes it refills the bar, rewrites
 * the coloured count label and slides the glow and label to the fill edge. Past 70% of the map's
 * target a victory sprite pulses, faster as the total nears the target. Start finds the child
 * sprites and match data that Update relies on, then moves the HUD to y = -512.
 */
using UnityEngine;

public class UIInactivePlayerHUD : MonoBehaviour, IPlayerHUD
{
	UISprite glowEffect;
	UISprite victoryLabel;

	/// <summary>
	/// Starting at uint.MaxValue makes the first Update refresh unless the total itself is
	/// uint.MaxValue.
	/// </summary>
	uint lastBattlepoints = uint.MaxValue; // don't update showing battlepoints when no changes were reported.

	[HideInInspector]
	public Player player;

	MatchData matchData;

	float startTime = -1;

	public UIFilledSprite battlePointsCounter
	{
		get;
		private set;
	}

	public UILabel battlePointsLabel
	{
		get;
		private set;
	}

	void Start()
	{
		matchData = (MatchData) FindObjectOfType(typeof(MatchData));
		
		Transform battlePointsTransform = transform.Find("BattlePoints");
		
		battlePointsCounter = battlePointsTransform.GetComponentInChildren<UIFilledSprite>();
		battlePointsLabel = battlePointsTransform.GetComponentInChildren<UILabel>();

		glowEffect = transform.Find("BattlePoints/Glow Effect").GetComponent<UISprite>();
		victoryLabel = transform.Find("BattlePoints/Victory Text").GetComponent<UISprite>();
		victoryLabel.color = Color.clear;
		
		UISprite sideIcon = battlePointsTransform.Find("Side Icon Holder/Side Icon").GetComponent<UISprite>();
		sideIcon.spriteName = player.data.nation.scorebaricon;
		sideIcon.color = player.sideColor;

		// Hide everything.
		transform.localPosition = new Vector3(0,-512,0);
	}

	void Update()
	{
		if (player.summary.battlepoints != lastBattlepoints)
		{
			lastBattlepoints = player.summary.battlepoints;

			// For 30 of 120 points this is 0.25; it is not clamped, so totals past the target give
			// values above 1.
			float percentage = (float)player.summary.battlepoints / (float) matchData.CurrentMapDefinition.battlepoints;

			battlePointsCounter.fillAmount = percentage;
			battlePointsLabel.text = "[B24B1B]"+player.summary.battlepoints+"[-] / [009618]"+matchData.CurrentMapDefinition.battlepoints+"[-]";

			// Lerps from the bar's left x across its x scale: a bar at -100 with scale 200 and
			// 0.25 filled gives -50.
			float gradPos = Mathf.Lerp(battlePointsCounter.transform.localPosition.x, battlePointsCounter.transform.localPosition.x + (battlePointsCounter.transform.localScale.x), percentage);

			Vector3 glowPos = glowEffect.transform.localPosition;
			glowPos.x = gradPos;
			glowEffect.transform.localPosition = glowPos;

			Vector3 labelPos = battlePointsLabel.transform.localPosition;
			// Keeps half the label's scaled width inside each end of the bar, so the label never
			// overhangs it.
			labelPos.x = Mathf.Clamp(gradPos, 
						       battlePointsCounter.transform.localPosition.x + battlePointsLabel.relativeSize.x * battlePointsLabel.transform.localScale.x * 0.5f, 
						       battlePointsCounter.transform.localPosition.x + (battlePointsCounter.transform.localScale.x) - battlePointsLabel.relativeSize.x * battlePointsLabel.transform.localScale.x * 0.5f);

			battlePointsLabel.transform.localPosition = labelPos;
		}

		if (player.summary.battlepoints > matchData.CurrentMapDefinition.battlepoints * 0.7f)
		{
			if (startTime < 0)
			{
				// Set on the first frame over 70% and never reset, so the pulse phase counts from
				// that moment.
				startTime = Time.time;
			}

			// Points past the map target count as the target, so the unsigned subtraction cannot wrap.
			uint bpLeft = matchData.CurrentMapDefinition.battlepoints - System.Math.Min(player.summary.battlepoints, matchData.CurrentMapDefinition.battlepoints);
			// With a target of 100 and 85 points, bpLeft is 15 and ratio 15/30 = 0.5; at 70% ratio
			// is 1 and the sprite stays hidden.
			float ratio = (float)bpLeft / (matchData.CurrentMapDefinition.battlepoints * 0.3f);
			
			Color col = Color.white;
			// Clamp01 cuts the negative half of the sine, so the label shows half of each cycle;
			// at the target the argument is 4π per second, two pulses a second.
			col.a = Mathf.Clamp01(Mathf.Sin((1-ratio) * Mathf.PI * 4 * (Time.time - startTime)));
			
			victoryLabel.color = col;
		}
	}

	GameObject IPlayerHUD.gameObject
	{
		get
		{
			return gameObject;
		}
	}
}

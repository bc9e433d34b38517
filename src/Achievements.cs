/*
 * Turns the loaded per-nation statistics and the current match's mode into achievement progress
 * reports for Play Games Services. Start parses the JSON definitions that map local identifiers to
 * platform ids. GetNewUnlockedAchievements fetches the platform metadata when signed in and runs
 * CheckAchievements. CheckAchievements finds each achievement by local identifier through
 * GetAchievementByIdentifier, skips those IsAchievementAvailable rejects, and hands a percentage
 * to ReportAchievement. ReportAchievement turns that percentage into step increments or an unlock
 * and records identifiers that reached completion, and both paths end by raising Done with that
 * record.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;

public class Achievements : MonoBehaviour
{
	/// <summary>
	/// Must hold a JSON array whose elements are objects; Start parses each object, in order, into
	/// one AchievementDefinition.
	/// </summary>
	public TextAsset achievementsDefinitionJson;

	/// <summary>
	/// Each definition pairs a local identifier with a googleidentifier, the id that the platform
	/// metadata is matched against.
	/// </summary>
	AchievementDefinition[] achievementsDefinitions;
	/// <summary>
	/// Metadata fetched once per GetNewUnlockedAchievements call; every availability and progress
	/// lookup reads this list, and nothing here fetches it again while a check runs.
	/// </summary>
	List<GPGAchievementMetadata> playServiceAchievements;
	/// <summary>
	/// Identifiers reported at 99.999 percent or more. It is created once in Start and only
	/// appended to, so it accumulates over repeated checks without duplicates.
	/// </summary>
	List<string> unlockedAchievements;

	MatchData matchData;

	/// <summary>
	/// Raised at the end of each GetNewUnlockedAchievements call, signed in or not, with the
	/// accumulated unlockedAchievements list itself.
	/// </summary>
	public event Action<List<string>> Done;

	void Start()
	{
		// CheckAchievements reads nation and unit definitions, the game mode and the players from
		// this MatchData, so one must exist in the scene when Start runs.
		matchData = FindObjectOfType(typeof(MatchData)) as MatchData;

		List<object> achievementsDefinition = Json.Deserialize(achievementsDefinitionJson.text) as List<object>;
		achievementsDefinitions = new AchievementDefinition[achievementsDefinition.Count];
		for(int ind = 0; ind < achievementsDefinitions.Length; ind++)
		{
			achievementsDefinitions[ind] = new AchievementDefinition(achievementsDefinition[ind] as Dictionary<string, object>);
		}

		unlockedAchievements = new List<string>();
	}

	void OnDestroy()
	{
	}

	/// <summary>
	/// Returns progress through one tier as a percentage of the span from offset to required.
	/// Example: amount 100, required 140, offset 70 gives (30 / 70) * 100, about 42.86. Amount 200
	/// in the same tier gives about 185.7, since the result is not capped.
	/// </summary>
	float AchievementPercentage(float amount, float required, float offset)
	{
		// An amount still below the tier's lower bound, or a lower bound above the requirement,
		// yields 0 rather than a negative value.
		if(offset > amount || offset > required)
			return 0.0f;
		return (((amount - offset) / (required - offset))) * 100.0f;
	}

	/// <summary>
	/// Needs Start to have run first, because it relies on the definitions parsed there and the
	/// list created there.
	/// </summary>
	public void GetNewUnlockedAchievements()
	{
		if(PlayGameServices.isSignedIn())
		{
			// Refreshing the snapshot here lets CheckAchievements see current states and step
			// counts.
			playServiceAchievements = PlayGameServices.getAllAchievementMetadata();

			CheckAchievements();
		}
		else
		{
			// Without a sign-in nothing is checked or reported, but listeners still get Done with
			// the list as it stands.
			if(Done != null)
				Done(unlockedAchievements);
		}
	}

	/// <summary>
	/// Progress comes from the loaded PlayerStatistics totals, not from a per-match delta.
	/// Reporting the same totals twice adds no steps, because ReportAchievement only pushes the
	/// difference.
	/// </summary>
	void CheckAchievements()
	{
		Debug.Log("CheckAchievements");
		NationDefinition usDef = matchData.GetNationDefinitionByNation("US").Value;
		NationDefinition geDef = matchData.GetNationDefinitionByNation("GE").Value;

		// Statistics are kept per nation. The US and German totals are loaded separately and added
		// together where an achievement spans both.
		PlayerStatistics usStatistics = new PlayerStatistics(usDef);
		PlayerStatistics geStatistics = new PlayerStatistics(geDef);

		usStatistics.load();
		geStatistics.load();

		// Reported whenever it is still available, in any game mode.
		if(IsAchievementAvailable("achievement44"))
		{
			ReportAchievement("achievement44", 100.0f);
		}

		if(matchData.gameMode == GameMode.Online)
		{
			if(IsAchievementAvailable("achievement46"))
			{				
				ReportAchievement("achievement46", 100.0f);
			}

			// Each else-if chain is a ladder: each check reports only the first tier still
			// available, and each tier measures from the previous tier's requirement. Example:
			// with 300 US battle points and tiers 1, 2 and 3 gone, achievement68 gets (300 - 250)
			// / (450 - 250) * 100 = 25.
			if(IsAchievementAvailable("achievement1"))
			{				
				ReportAchievement("achievement1", AchievementPercentage(usStatistics.battlepoints, 70.0f, 0.0f));
			}
			else if(IsAchievementAvailable("achievement2"))
			{
				ReportAchievement("achievement2", AchievementPercentage(usStatistics.battlepoints, 140.0f, 70.0f));
			}
			else if(IsAchievementAvailable("achievement3"))
			{				
				ReportAchievement("achievement3", AchievementPercentage(usStatistics.battlepoints, 250.0f, 140.0f));
			}
			else if(IsAchievementAvailable("achievement68"))
			{				
				ReportAchievement("achievement68", AchievementPercentage(usStatistics.battlepoints, 450.0f, 250.0f));
			}
			else if(IsAchievementAvailable("achievement4"))
			{				
				ReportAchievement("achievement4", AchievementPercentage(usStatistics.battlepoints, 500.0f, 450.0f));
			}
			else if(IsAchievementAvailable("achievement69"))
			{				
				ReportAchievement("achievement69", AchievementPercentage(usStatistics.battlepoints, 750.0f, 500.0f));
			}
			else if(IsAchievementAvailable("achievement5"))
			{				
				ReportAchievement("achievement5", AchievementPercentage(usStatistics.battlepoints, 1000.0f, 750.0f));
			}
			else if(IsAchievementAvailable("achievement6"))
			{				
				ReportAchievement("achievement6", AchievementPercentage(usStatistics.battlepoints, 2000.0f, 1000.0f));
			}
			else if(IsAchievementAvailable("achievement7"))
			{				
				ReportAchievement("achievement7", AchievementPercentage(usStatistics.battlepoints, 4000.0f, 2000.0f));
			}
			else if(IsAchievementAvailable("achievement8"))
			{				
				ReportAchievement("achievement8", AchievementPercentage(usStatistics.battlepoints, 8000.0f, 4000.0f));
			}
			else if(IsAchievementAvailable("achievement9"))
			{				
				ReportAchievement("achievement9", AchievementPercentage(usStatistics.battlepoints, 12000.0f, 8000.0f));
			}
			else if(IsAchievementAvailable("achievement10"))
			{				
				ReportAchievement("achievement10", AchievementPercentage(usStatistics.battlepoints, 20000.0f, 12000.0f));
			}

			// The same ladder for German battle points. Its last two tiers use 10000 and 20000,
			// where the US ladder uses 12000 and 20000.
			if(IsAchievementAvailable("achievement11"))
			{	
				ReportAchievement("achievement11", AchievementPercentage(geStatistics.battlepoints, 70.0f, 0.0f));
			}
			else if(IsAchievementAvailable("achievement12"))
			{
				ReportAchievement("achievement12", AchievementPercentage(geStatistics.battlepoints, 140.0f, 70.0f));
			}
			else if(IsAchievementAvailable("achievement13"))
			{
				ReportAchievement("achievement13", AchievementPercentage(geStatistics.battlepoints, 250.0f, 140.0f));
			}
			else if(IsAchievementAvailable("achievement70"))
			{
				ReportAchievement("achievement70", AchievementPercentage(geStatistics.battlepoints, 450.0f, 250.0f));
			}
			else if(IsAchievementAvailable("achievement14"))
			{
				ReportAchievement("achievement14", AchievementPercentage(geStatistics.battlepoints, 500.0f, 450.0f));
			}
			else if(IsAchievementAvailable("achievement71"))
			{
				ReportAchievement("achievement71", AchievementPercentage(geStatistics.battlepoints, 750.0f, 500.0f));
			}
			else if(IsAchievementAvailable("achievement15"))
			{
				ReportAchievement("achievement15", AchievementPercentage(geStatistics.battlepoints, 1000.0f, 750.0f));
			}
			else if(IsAchievementAvailable("achievement16"))
			{
				ReportAchievement("achievement16", AchievementPercentage(geStatistics.battlepoints, 2000.0f, 1000.0f));
			}
			else if(IsAchievementAvailable("achievement17"))
			{
				ReportAchievement("achievement17", AchievementPercentage(geStatistics.battlepoints, 4000.0f, 2000.0f));
			}
			else if(IsAchievementAvailable("achievement18"))
			{
				ReportAchievement("achievement18", AchievementPercentage(geStatistics.battlepoints, 8000.0f, 4000.0f));
			}
			else if(IsAchievementAvailable("achievement19"))
			{
				ReportAchievement("achievement19", AchievementPercentage(geStatistics.battlepoints, 10000.0f, 8000.0f));
			}
			else if(IsAchievementAvailable("achievement20"))
			{
				ReportAchievement("achievement20", AchievementPercentage(geStatistics.battlepoints, 20000.0f, 10000.0f));
			}
			

			// A third ladder runs on the sum of both nations' battle points.
			if(IsAchievementAvailable("achievement21"))
			{
				ReportAchievement("achievement21", AchievementPercentage(geStatistics.battlepoints + usStatistics.battlepoints, 100.0f, 0f));
			}
			else if(IsAchievementAvailable("achievement22"))
			{
				ReportAchievement("achievement22", AchievementPercentage(geStatistics.battlepoints + usStatistics.battlepoints, 200.0f, 100.0f));
			}
			else if(IsAchievementAvailable("achievement23"))
			{
				ReportAchievement("achievement23", AchievementPercentage(geStatistics.battlepoints + usStatistics.battlepoints, 400.0f, 200.0f));
			}
			else if(IsAchievementAvailable("achievement24"))
			{
				ReportAchievement("achievement24", AchievementPercentage(geStatistics.battlepoints + usStatistics.battlepoints, 800.0f, 400.0f));
			}
			else if(IsAchievementAvailable("achievement72"))
			{
				ReportAchievement("achievement72", AchievementPercentage(geStatistics.battlepoints + usStatistics.battlepoints, 900.0f, 800.0f));
			}
			else if(IsAchievementAvailable("achievement74"))
			{
				ReportAchievement("achievement74", AchievementPercentage(geStatistics.battlepoints + usStatistics.battlepoints, 1000.0f, 900.0f));
			}
			else if(IsAchievementAvailable("achievement73"))
			{
				ReportAchievement("achievement73", AchievementPercentage(geStatistics.battlepoints + usStatistics.battlepoints, 1200.0f, 1000.0f));
			}
			else if(IsAchievementAvailable("achievement25"))
			{
				ReportAchievement("achievement25", AchievementPercentage(geStatistics.battlepoints + usStatistics.battlepoints, 1600.0f, 1200.0f));
			}

			if(IsAchievementAvailable("achievement51"))
			{
				ReportAchievement("achievement51", AchievementPercentage(geStatistics.losses + usStatistics.losses, 10.0f, 0.0f));
			}

			// These are separate ifs rather than a ladder, so achievement52 and achievement61 both
			// progress from the same combined battle count, each starting from zero.
			if(IsAchievementAvailable("achievement52"))
			{
				ReportAchievement("achievement52", AchievementPercentage(usStatistics.battles + geStatistics.battles, 10.0f, 0.0f));
			}

			if(IsAchievementAvailable("achievement61"))
			{
				ReportAchievement("achievement61", AchievementPercentage(usStatistics.battles + geStatistics.battles, 100.0f, 0.0f));
			}

			// Deployment counts are summed over every key in both nations' dictionaries, whatever
			// unit or command each key names.
			uint units = 0;
			uint commands = 0;
			foreach(KeyValuePair<ushort, uint> deploy in geStatistics.commandsDeployed)
			{
				commands += deploy.Value;
			}
			foreach(KeyValuePair<ushort, uint> deploy in usStatistics.commandsDeployed)
			{
				commands += deploy.Value;
			}
			foreach(KeyValuePair<ushort, uint> deploy in geStatistics.unitsDeployed)
			{
				units += deploy.Value;
			}
			foreach(KeyValuePair<ushort, uint> deploy in usStatistics.unitsDeployed)
			{
				units += deploy.Value;
			}
			
			// Two-tier ladders whose second tier starts counting at 100. For example, 550 units
			// gives achievement54 (550 - 100) / 900 * 100 = 50.
			if(IsAchievementAvailable("achievement53"))
			{
				ReportAchievement("achievement53", AchievementPercentage(units, 100.0f, 0.0f));
			}
			else if(IsAchievementAvailable("achievement54"))
			{
				ReportAchievement("achievement54", AchievementPercentage(units, 1000.0f, 100.0f));
			}

			if(IsAchievementAvailable("achievement55"))
			{
				ReportAchievement("achievement55", AchievementPercentage(commands, 100.0f, 0.0f));
			}
			else if(IsAchievementAvailable("achievement56"))
			{
				ReportAchievement("achievement56", AchievementPercentage(commands, 1000.0f, 100.0f));
			}

			// Destroyed units from both nations' records are split into three totals according to
			// their unit definition.
			uint soldiers = 0;
			uint americans = 0;
			uint germans = 0;
			foreach(KeyValuePair<ushort, uint> destroyed in geStatistics.unitsDestroyed)
			{
				UnitDefinition def = matchData.GetUnitDefinitionById(destroyed.Key).Value;
				// The type test comes first, so infantry and stationary units count only as
				// soldiers and never toward the nation totals. Units of any other nation are not
				// counted at all.
				if(def.type == "Infantry" || def.type == "Stationary")
				{
					soldiers += destroyed.Value;
				}
				else if(def.nation == "US")
				{
					americans += destroyed.Value;
				}
				else if(def.nation == "GE")
				{
					germans += destroyed.Value;
				}
			}
			foreach(KeyValuePair<ushort, uint> destroyed in usStatistics.unitsDestroyed)
			{
				UnitDefinition def = matchData.GetUnitDefinitionById(destroyed.Key).Value;
				if(def.type == "Infantry" || def.type == "Stationary")
				{
					soldiers += destroyed.Value;
				}
				else if(def.nation == "US")
				{
					americans += destroyed.Value;
				}
				else if(def.nation == "GE")
				{
					germans += destroyed.Value;
				}
			}

			if(IsAchievementAvailable("achievement62"))
			{
				ReportAchievement("achievement62", AchievementPercentage(soldiers, 25.0f, 0.0f));
			}
			
			if(IsAchievementAvailable("achievement65"))
			{
				ReportAchievement("achievement65", AchievementPercentage(americans, 100.0f, 0.0f));
			}
			
			if(IsAchievementAvailable("achievement66"))
			{
				ReportAchievement("achievement66", AchievementPercentage(germans, 100.0f, 0.0f));
			}
		}
		else if(matchData.gameMode == GameMode.SingleCampaign)
		{
			// The campaign side and map are read from PlayerPrefs, not from MatchData.
			ushort playerNationId = (ushort)PlayerPrefs.GetInt("CampaignSide");
			string mapId = PlayerPrefs.GetString("CampaignMap");

			if(IsAchievementAvailable("achievement45"))
			{
				ReportAchievement("achievement45", 100.0f);
			}

			if(IsAchievementAvailable("achievement42"))
			{
				// Only the campaign of the side actually played advances.
				if(playerNationId == usDef.id)
				{
					// Progress is the map's position among 16, so map7 gives 7/16, reported as
					// 43.75 percent. An id outside map1 to map16 leaves 0, which neither adds
					// steps nor unlocks.
					float percentage = 0.0f;
					if(mapId == "map1")
					{
						percentage = 1.0f/16.0f;
					}
					if(mapId == "map2")
					{
						percentage = 2.0f/16.0f;
					}
					if(mapId == "map3")
					{
						percentage = 3.0f/16.0f;
					}
					if(mapId == "map4")
					{
						percentage = 4.0f/16.0f;
					}
					if(mapId == "map5")
					{
						percentage = 5.0f/16.0f;
					}
					if(mapId == "map6")
					{
						percentage = 6.0f/16.0f;
					}
					if(mapId == "map7")
					{
						percentage = 7.0f/16.0f;
					}
					if(mapId == "map8")
					{
						percentage = 8.0f/16.0f;
					}
					if(mapId == "map9")
					{
						percentage = 9.0f/16.0f;
					}
					if(mapId == "map10")
					{
						percentage = 10.0f/16.0f;
					}
					if(mapId == "map11")
					{
						percentage = 11.0f/16.0f;
					}
					if(mapId == "map12")
					{
						percentage = 12.0f/16.0f;
					}
					if(mapId == "map13")
					{
						percentage = 13.0f/16.0f;
					}
					if(mapId == "map14")
					{
						percentage = 14.0f/16.0f;
					}
					if(mapId == "map15")
					{
						percentage = 15.0f/16.0f;
					}
					if(mapId == "map16")
					{
						percentage = 16.0f/16.0f;
					}

					ReportAchievement("achievement42", percentage * 100);
				}
			}

			if(IsAchievementAvailable("achievement43"))
			{
				// Mirrors the block above for the German campaign.
				if(playerNationId == geDef.id)
				{
					float percentage = 0.0f;
					if(mapId == "map1")
					{
						percentage = 1.0f/16.0f;
					}
					if(mapId == "map2")
					{
						percentage = 2.0f/16.0f;
					}
					if(mapId == "map3")
					{
						percentage = 3.0f/16.0f;
					}
					if(mapId == "map4")
					{
						percentage = 4.0f/16.0f;
					}
					if(mapId == "map5")
					{
						percentage = 5.0f/16.0f;
					}
					if(mapId == "map6")
					{
						percentage = 6.0f/16.0f;
					}
					if(mapId == "map7")
					{
						percentage = 7.0f/16.0f;
					}
					if(mapId == "map8")
					{
						percentage = 8.0f/16.0f;
					}
					if(mapId == "map9")
					{
						percentage = 9.0f/16.0f;
					}
					if(mapId == "map10")
					{
						percentage = 10.0f/16.0f;
					}
					if(mapId == "map11")
					{
						percentage = 11.0f/16.0f;
					}
					if(mapId == "map12")
					{
						percentage = 12.0f/16.0f;
					}
					if(mapId == "map13")
					{
						percentage = 13.0f/16.0f;
					}
					if(mapId == "map14")
					{
						percentage = 14.0f/16.0f;
					}
					if(mapId == "map15")
					{
						percentage = 15.0f/16.0f;
					}
					if(mapId == "map16")
					{
						percentage = 16.0f/16.0f;
					}

					ReportAchievement("achievement43", percentage * 100);
				}
			}
		}
		else if(matchData.gameMode == GameMode.SameDevice)
		{
			if(IsAchievementAvailable("achievement47"))
			{
				ReportAchievement("achievement47", 100.0f);
			}

			if(IsAchievementAvailable("achievement48"))
			{
				// Adds the stored progress value to 0.1 and passes the sum to ReportAchievement as
				// its percent.
				float percentage = .1f;
				GPGAchievementMetadata GPGAchievement;
				if(GetAchievementByIdentifier("achievement48", out GPGAchievement))
				{
					percentage += GPGAchievement.progress;
				}
				ReportAchievement("achievement48", percentage);
			}

			if(IsAchievementAvailable("achievement49"))
			{
				// Same as achievement48, with a base of 0.01.
				float percentage = .01f;
				GPGAchievementMetadata GPGAchievement;
				if(GetAchievementByIdentifier("achievement49", out GPGAchievement))
				{
					percentage += GPGAchievement.progress;
				}
				ReportAchievement("achievement49", percentage);
			}
		}

		// Runs for online, single and campaign matches but not for same-device ones, and reads
		// this match's summary rather than the saved statistics.
		if(matchData.gameMode == GameMode.Online || matchData.gameMode == GameMode.Single || matchData.gameMode == GameMode.SingleCampaign)
		{
            for(int index = 0; index < matchData.Players.Length; index++)
            {
                Player player = matchData.Players[index];
				
				// Only the first local, non-bot player is checked; the break ends the scan there
				// even if more such players exist.
				if(player.isLocal && !player.bot)
				{
					if(IsAchievementAvailable("achievement63"))
					{
						uint airstrikes;
						// Needs at least 5 uses recorded under command key 2 in this match; a
						// missing key reports nothing.
						if(player.summary.commandsDeployed.TryGetValue(2, out airstrikes))
						{
							if(airstrikes >= 5)
							{
								ReportAchievement("achievement63", 100f);
							}
						}
					}
					if(IsAchievementAvailable("achievement64"))
					{
						uint rapidFires;
						// Same rule for command key 6.
						if(player.summary.commandsDeployed.TryGetValue(6, out rapidFires))
						{
							if(rapidFires >= 5)
							{
								ReportAchievement("achievement64", 100f);
							}
						}
					}
					break;
				}
			}
		}

		if(IsAchievementAvailable("achievement50"))
		{
			// achievement50 is reported only once achievement45, 46 and 47 are all unavailable in
			// the metadata snapshot.
			if(!IsAchievementAvailable("achievement45") && !IsAchievementAvailable("achievement46") && !IsAchievementAvailable("achievement47"))
			{
				ReportAchievement("achievement50", 100.0f);
			}
		}

		if(Done != null)
			Done(unlockedAchievements);
	}

	/// <summary>
	/// An identifier with no definition or no matching metadata counts as unavailable; otherwise
	/// any state other than 0 counts as available.
	/// </summary>
	public bool IsAchievementAvailable(string identifier)
	{
		GPGAchievementMetadata GPGAchievement;
		if(GetAchievementByIdentifier(identifier, out GPGAchievement))
		{
			return GPGAchievement.state != 0;
		}
		return false;
	}

	/// <summary>
	/// Unknown identifiers are ignored. Metadata of type 1 is advanced by steps, and any other type
	/// is unlocked outright once complete.
	/// </summary>
	void ReportAchievement(string identifier, float percent)
	{
		GPGAchievementMetadata GPGAchievement;
		if(!GetAchievementByIdentifier(identifier, out GPGAchievement))
		{
			return;
		}

		if(GPGAchievement.type == 1)
		{
			// Converts the percent into an absolute step count and sends only the difference from
			// completedSteps. Example: 42.86 percent of 10 steps truncates to 4, so with 2 already
			// completed, 2 steps are added.
			int actualSteps = (int)((percent / 100f) * GPGAchievement.numberOfSteps);
			int newSteps = actualSteps - GPGAchievement.completedSteps;
			// A result at or below completedSteps sends nothing, so progress is never pushed
			// backwards.
			if(newSteps > 0)
			{
				PlayGameServices.incrementAchievement(GPGAchievement.achievementId, newSteps);
			}
		}
		else
		{
            if(percent >= 99.999f)
            {
			    PlayGameServices.unlockAchievement(GPGAchievement.achievementId, true);
            }
        }
		
		// Recorded on the percent alone, for both types, so values above 100 from uncapped tiers
		// also count as complete.
		if(percent >= 99.999f && !unlockedAchievements.Contains(identifier))
		{
			unlockedAchievements.Add(identifier);
		}
	}

	/// <summary>
	/// Linear search over the parsed definitions; the first definition with a matching identifier
	/// wins.
	/// </summary>
	public bool GetAchievementDefinitionByIdentifier(string identifier, out AchievementDefinition achievementDefinition)
	{
		for(int ind = 0; ind < achievementsDefinitions.Length; ind++)
		{
			achievementDefinition = achievementsDefinitions[ind];
			if(achievementDefinition.identifier == identifier)
			{
				return true;
			}
		}
		// On a miss, the out value is a fresh default definition and the result is false.
		achievementDefinition = new AchievementDefinition();
		return false;
	}

	/// <summary>
	/// Two-step lookup: from the local identifier to its definition, then from that definition's
	/// googleidentifier to the first metadata entry with the same achievementId.
	/// </summary>
	public bool GetAchievementByIdentifier(string identifier, out GPGAchievementMetadata gpgAchievement)
	{
		AchievementDefinition achievementDefinition;
		if(!GetAchievementDefinitionByIdentifier(identifier, out achievementDefinition))
		{
			gpgAchievement = null;
			return false;
		}

		// playServiceAchievements is only filled by GetNewUnlockedAchievements while signed in, so
		// lookups need that call to have happened first.
		foreach(GPGAchievementMetadata achievement in playServiceAchievements)
		{
			if(achievement.achievementId == achievementDefinition.googleidentifier)
			{
				gpgAchievement = achievement;
				return true;
			}
		}

		gpgAchievement = null;
		return false;
	}
}

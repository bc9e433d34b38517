/*
 * Runs a capturable map point that gives its holder battlepoints at a fixed interval.
 * OnTriggerEnter sends an Occupy command for a unit whose processing flag is set. ProcessTurn
 * takes each turn's commands, draws one claim on this location using a generator seeded from the
 * match seed, and updates the occupier, texture and counter color when the owner changes. Each
 * turn also counts seedTimer down, awarding a battlepoint and a victory location when it runs out,
 * and fills the counter icon by the time left.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Evtabex/Map/Victory Location")]
[RequireComponent(typeof(Collider))]
public class VictoryLocation : MonoBehaviour
{
	public GameObject bpIndicatorPrefab;

    /// <summary>
    /// Parallel lists: the texture at an index is shown when a unit of the nation at that index
    /// takes the location.
    /// </summary>
    [HideInInspector]
    public List<string> nations;
    [HideInInspector]
    public List<Texture2D> textures;
	private MatchData matchData;

	public int id;
	public float seedTime;

    UISprite counterIcon;
    private GameController gameController;
    private GameLoop gameLoop;
    private ICommunication communication;
	private BPIndicator bpIndicator;

	float seedTimer;

	private System.Random random;

	[HideInInspector]
	public PlayerData occupier { get; private set; }

    private void Awake()
    {
        GameObject gameControllerObject = GameObject.FindGameObjectWithTag("GameController");
        gameController = gameControllerObject.GetComponent<GameController>();
        gameLoop = gameControllerObject.GetComponent<GameLoop>();
        communication = (ICommunication)GameObject.FindGameObjectWithTag("Communication").GetComponent(typeof(ICommunication));
        if (nations == null)
        {
            nations = new List<string>();
        }
        if (textures == null)
        {
            textures = new List<Texture2D>();
        }

        MatchData matchData = (MatchData)FindObjectOfType(typeof(MatchData));
        // Seeding from the match seed makes the draw in ProcessTurn come out the same on every
        // client given the same commands.
        random = new System.Random(matchData.randomSeed);
    }

	private void Start()
    {
		matchData = (MatchData)FindObjectOfType(typeof(MatchData));
        bpIndicator = NGUITools.AddChild(GameObject.Find("Camera/1 Dynamic"), bpIndicatorPrefab).GetComponent<BPIndicator>();
		NGUITools.SetActive(bpIndicator.gameObject, false);

        counterIcon = transform.Find("Counter").GetComponent<UISprite>();
        counterIcon.fillAmount = 1.0f;

		seedTimer = seedTime;
    }
	
	public void ProcessTurn(float realTurnLength, float turnLength, Turn turn)
    {
		seedTimer -= realTurnLength;

		List<Occupy> occupies = new List<Occupy>();
		int numCommands = turn.commands.Count;
        for (int i = 0; i < numCommands; ++i)
        {
			ICmd command = turn.commands[i];
			if (command.Header == PacketType.Occupy && ((Occupy)command).id == id)
			{
				occupies.Add((Occupy)command);
			}
			else if (command.Header == PacketType.Ready)
			{
				// A Ready command restarts the full interval.
				seedTimer = seedTime;
			}
        }

		if (occupies.Count > 0)
		{
			// Draws one claim from this location's occupy commands in the turn; the random draw
			// happens each turn with claims, keeping clients in step.
			Occupy occupy = occupies[random.Next(occupies.Count)];
			BaseUnit unit = gameController.GetUnitById(occupy.unit);

			if (occupy.id == id)
			{
				// Only a change of owning player updates visuals and occupier; a claim by the
				// current holder changes nothing.
				if (occupier == null || occupier.id != unit.playerData.id)
				{
					int index = nations.IndexOf(unit.unitDefinition.nation);
					if (index != -1)
					{
						Renderer renderer = GetComponentInChildren<Renderer>();
						renderer.material.mainTexture = textures[index];
					}
					
					occupier = unit.playerData;

                    Player player = matchData.GetPlayerById(occupier.id);
                    counterIcon.color = player.sideColor;
				}
			}
		}

		if (seedTimer <= 0.0f)
		{
			// Adding rather than resetting carries leftover time over: with seedTime 10 and a
			// timer of -0.5, the next award comes 9.5 seconds later.
			seedTimer += seedTime;
			if (occupier != null)
			{
                Player player = matchData.GetPlayerById(occupier.id);

                player.summary.battlepoints += 1;
                player.summary.victoryLocations += 1;

                if (player.isLocal && !player.bot)
                {
                    bpIndicator.Show(transform, 1, DirectionUtil.GetUIScale(player.data.direction));
                }
			}
		}

        float fillAmountCurrent = counterIcon.fillAmount;
        float fillAmountNext = seedTimer / (seedTime);
        // The icon is written only when the fill moves by more than 0.01.
        if(Mathf.Abs(fillAmountCurrent - fillAmountNext) > 0.01f)
        {
            counterIcon.fillAmount = fillAmountNext;
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        BaseUnit unit = collider.GetComponent<BaseUnit>();
        if (unit != null && unit.processing)
		{
			Occupy occupy = new Occupy()
			{
				header = PacketType.Occupy,
				player = unit.playerData.id,
				turn = gameLoop.commandTurn,

				id = this.id,
				unit = unit.id
			};
            communication.txCmd(occupy);
        }
    }
}

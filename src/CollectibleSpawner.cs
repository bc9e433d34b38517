/*
 * Keeps at most one collectible on the map, placed at random inside a box, and turns unit contact
 * into collect commands through the turn loop. Each ProcessTurn first resolves the Collect
 * requests in the turn, picking a winner with the match-seeded random and sending a
 * CollectibleCommand. It then counts down the respawn timer or spawns a new collectible. Last, it
 * sends a Collect request for any processing unit touching the current collectible. Start must run
 * before ProcessTurn, because it loads the definitions and seeds the random source.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Evtabex/Map/Collectible Spawner")]
public class CollectibleSpawner : MonoBehaviour
{
    public TextAsset collectibleDefinitionJson;

    public float respawnSeconds;
    /// <summary>
    /// The spawn box is in this object's local space; TransformPoint maps it to world coordinates,
    /// and it is drawn as a gizmo when the object is selected.
    /// </summary>
    public Bounds area;

    private GameController gameController;
    private GameLoop gameLoop;
    private ICommunication communication;

    private CollectibleDefinition[] collectibleDefinitions;

    private float nextSpawnTimer;
    private Collectible currentCollectible;

    /// <summary>
    /// Seeded from the match seed and drawn in a fixed order each turn, so the picks below follow
    /// from the seed and the command stream rather than from UnityEngine.Random.
    /// </summary>
    System.Random random;

    void Awake ()
    {
        GameObject gameControllerObject = GameObject.FindGameObjectWithTag ("GameController");
        gameController = gameControllerObject.GetComponent<GameController> ();
        gameLoop = gameControllerObject.GetComponent<GameLoop> ();

        communication = (ICommunication)GameObject.FindGameObjectWithTag ("Communication").GetComponent(typeof(ICommunication));
    }

    void Start ()
    {
        // Expects a JSON array with one object per definition.
        List<object> items = MiniJSON.Json.Deserialize (collectibleDefinitionJson.text) as List<object>;
        collectibleDefinitions = new CollectibleDefinition [items.Count];

        for (int i = 0; i < collectibleDefinitions.Length; i++) {
            /* Set definition */
            collectibleDefinitions [i] = new CollectibleDefinition(items [i] as Dictionary<string, object>);
        }

        MatchData matchData = (MatchData) FindObjectOfType (typeof(MatchData));
        random = new System.Random (matchData.randomSeed);

        nextSpawnTimer = respawnSeconds;
    }

    public void ProcessTurn (float realTurnLength, float turnLength, Turn turn)
    {
        /* Process Collect commands */
        List<Collect> collectCommands = new List<Collect>();
        foreach (ICmd com in turn.commands) {
            if (com.Header == PacketType.Collect) {
                Collect comm = (Collect) com;
                // Only requests that name the definition id of the collectible now on the map
                // count; all others are dropped.
                if (currentCollectible != null && currentCollectible.definition.id == comm.id) {
                    collectCommands.Add(comm);
                }
            }
        }

        if (collectCommands.Count > 0) {
            // When several units asked in the same turn, one of them wins at random.
            Collect collectCommand = collectCommands [random.Next (collectCommands.Count)];
            BaseUnit collectUnit = gameController.GetUnitById (collectCommand.unit);

            // The collectible is removed even when the winner is missing or not processing; in
            // that case only the command is skipped.
            if (collectUnit != null && collectUnit.processing) {
                CmdCommand com = new CmdCommand ();
                com.header = PacketType.CollectibleCommand;
                com.player = collectUnit.playerData.id;
                com.turn = gameLoop.commandTurn;

                com.type = currentCollectible.definition.id;
                com.unitId = collectUnit.id;
                // Positions are sent as fixed-point shorts scaled by 64: x 12.5 becomes 800, so
                // only coordinates within about ±512 fit.
                com.wx = (short) (collectUnit.transform.position.x * 64f);
                com.wy = (short) (collectUnit.transform.position.y * 64f);
                com.wz = (short) (collectUnit.transform.position.z * 64f);

                communication.txCmd (com);
            }

            Destroy (currentCollectible.gameObject);
            currentCollectible = null;
            // A collection restarts the full respawn delay.
            nextSpawnTimer = respawnSeconds;
        }

        // Decrement timer
        if (nextSpawnTimer > 0) {
            nextSpawnTimer -= realTurnLength;
        }
        // Try to spawn
        else if (currentCollectible == null) {
            int randInd = random.Next (collectibleDefinitions.Length);
            CollectibleDefinition definition = collectibleDefinitions [randInd];

            Vector3 randomPointCoord = transform.TransformPoint (new Vector3 (
                                           Mathf.Lerp (area.min.x, area.max.x, (float)random.NextDouble ()), 
                                           Mathf.Lerp (area.min.y, area.max.y, (float)random.NextDouble ()), 
                                           Mathf.Lerp (area.min.z, area.max.z, (float)random.NextDouble ()))
                                       );

            // AngleAxis takes degrees, so this yaw ranges over a full turn.
            Quaternion randomXZRotation = Quaternion.AngleAxis ((float)random.NextDouble () * 360f, Vector3.up);

            RaycastHit hit;
            // If the downward ray hits nothing, no collectible appears, and the spawn is tried
            // again next turn with new random numbers.
            if (Physics.Raycast (randomPointCoord, -Vector3.up, out hit)) {
                // Tilts the random yaw so the object's up axis follows the ground normal at the
                // hit point.
                randomXZRotation = randomXZRotation * Quaternion.FromToRotation(Vector3.up, hit.normal);
                    
                GameObject collectibleObject = Instantiate (Resources.Load ("#Collectibles/" + definition.prefab), hit.point, randomXZRotation) as GameObject;
                Collectible collectible = collectibleObject.GetComponent<Collectible> ();
                collectible.definition = definition;

                currentCollectible = collectible;
            }
        }

        // The request is sent again every turn while a processing unit stays in the trigger. It is
        // resolved when a Collect command with this id shows up in a turn's commands.
        if (currentCollectible != null) {
            BaseUnit unit = currentCollectible.unitHitting;
            if (unit != null && unit.processing) {
                Collect com = new Collect ();
                com.header = PacketType.Collect;
                com.player = unit.playerData.id;
                com.turn = gameLoop.commandTurn;

                com.id = currentCollectible.definition.id;
                com.unit = unit.id;

                communication.txCmd (com);
            }
        }
    }

    void OnDrawGizmosSelected ()
    {
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawWireCube (area.center, area.size);
    }
}

/*
 * Runs a five-step in-game tutorial that advances on the local human player's own actions. It
 * listens to the game loop's turns: the first turn while the game is Running shows Step1, a
 * qualifying unit drop moves it to Step2, and a Charge command moves it to Step3. From there, Done
 * buttons advance through Step5. Each step screen is created hidden and revealed three seconds
 * later, and steps 3 to 5 pause the game at that moment. Back on any step, or Done on Step5,
 * records the tutorial as played, ends the analytics event and destroys the tutorial.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Tutorial : MonoBehaviour {

    /// <summary>
    /// The order matches the statePrefabs indexes: Step1=0 through Step5=4.
    /// </summary>
    public enum State : byte {
        Step1,
        Step2,
        Step3,
        Step4,
        Step5
    }

    public GameObject[] statePrefabs;
    private GameObject currentStatePrefab;
    /// <summary>
    /// A container created under the tutorial camera at start. Every step screen is parented to it,
    /// not to this object.
    /// </summary>
    private GameObject panel;

    /*
     * Vars
     */
    private GameLoop gameLoop;
    private GameController gameController;
    private MatchData matchData;

    // State
    private State _state;
    public State state {
        get {
            return( _state );
        }
        // Unlike the menu screens, this change happens immediately: the old step is destroyed and
        // the new one is built in the same call.
        private set {
            HideState(value);

            _state = value;

            ShowState();
        }
    }

    /*
     * MonoBehavior Methods
     */

    private void Awake() {
        GameObject go = GameObject.FindGameObjectWithTag("GameController");

        gameController = go.GetComponent<GameController>();
        gameLoop = go.GetComponent<GameLoop>();
        matchData = (MatchData)FindObjectOfType(typeof(MatchData));
    }

    private void Start() {
        panel = NGUITools.AddChild(GameObject.Find("Camera/3 Tutorial"));

        // The turn handler is attached before the skip check. When the tutorial is skipped,
        // Destroy runs at the end of the frame and OnDestroy detaches the handler again.
        gameLoop.turnProcessor += ProcessTurn;

        // Skip if the tutorial was already played
        if(PlayerPrefs.HasKey("Tutorial")) {
            // The Tutorial key is written by CloseTutorial. Without it, a timed analytics event is
            // started here, and CloseTutorial ends it.
            Destroy(gameObject);
        } else {
            // Flurry Event
            FlurryAndroid.logEvent("Tutorial", true);
        }
    }

    private void OnDestroy() {
        gameLoop.turnProcessor -= ProcessTurn;
    }

    /*
     * Handle Turn
     */

    public void ProcessTurn(float realTurnLength, float turnLength, Turn turn) {
        // No step screen exists until the game is Running, so Step1 appears on the first such
        // turn, and later turns skip this check.
        if(currentStatePrefab == null) {
            if(gameController.gameState == GameController.GameState.Running) {
                state = State.Step1;
            }
        }

        int count = turn.commands.Count;
        for(int x = 0; x < count; x++) {
            ICmd cmd = turn.commands[x];

            Player player = matchData.GetPlayerById(cmd.Player);

            // Only commands from local human players count; remote players and bots are ignored.
            if(player.isLocal == false || player.bot == true) {
                continue;
            }

            // Gameplay drives only two transitions: Step1 to Step2 on a drop of unit type 13 or 3,
            // and Step2 to Step3 on a Charge command. Commands arriving in any other step change
            // nothing.
            if(cmd.Header == PacketType.CmdUnitDrop) {
                CmdUnitDrop cmdDrop = (CmdUnitDrop)cmd;
                if(_state == State.Step1) {
                    if(cmdDrop.type == 13 || cmdDrop.type == 3) {
                        state = State.Step2;
                    }
                }
            } else if(cmd.Header == PacketType.CmdCommand) {
                CmdCommand cmdCommand = (CmdCommand)cmd;
                if(_state == State.Step2) {
                    if(cmdCommand.type == (ushort) Command.Charge) {
                        state = State.Step3;
                    }
                }
            }
        }
    }

    private void PauseAI() {
        // Pause AI
        GameObject botAI = GameObject.Find("/BotAI");
        botAI.SendMessage("OnPauseGame", SendMessageOptions.DontRequireReceiver);
    }

    private void HideState(State nextState) {
        // Remove current state
        if(currentStatePrefab != null) {
            Destroy(currentStatePrefab);
        }
    }

    private IEnumerator DelayedShow() {
        // Each step stays hidden for three seconds after it is created before it appears; a step
        // left within that time is not shown.
        GameObject shownPrefab = currentStatePrefab;
        yield return new WaitForSeconds(3.0f);
        if(shownPrefab != currentStatePrefab) {
            yield break;
        }

        NGUITools.SetActive(currentStatePrefab, true);

        // Get commander face

        UISpriteAnimation commanderFace = currentStatePrefab.transform.Find("Tutorial Face").GetComponent<UISpriteAnimation>();
		
		// The commander face and the objective marker follow player 0's nation: GE uses the German
		// face and markerGE, and every other nation uses the US face and marker. Markers are
		// switched only on steps 3 and 5.
		if(matchData.GetPlayerDataById(0).nation.id == (int)Nation.GE) {
			commanderFace.namePrefix = "tutorial_anims_ge/tutorial_anims_germandu";
			if(_state == State.Step3 || _state == State.Step5) {
				UISprite marker = currentStatePrefab.transform.Find("marker").GetComponent<UISprite>();
				UISprite markerge = currentStatePrefab.transform.Find("markerGE").GetComponent<UISprite>();
				NGUITools.SetActive(marker.gameObject, false);
				NGUITools.SetActive(markerge.gameObject, true);
			}
		} else {
			commanderFace.namePrefix = "tutorial_anims_us/tutorial_anims";
			if(_state == State.Step3 || _state == State.Step5) {
				UISprite marker = currentStatePrefab.transform.Find("marker").GetComponent<UISprite>();
				UISprite markerge = currentStatePrefab.transform.Find("markerGE").GetComponent<UISprite>();
				NGUITools.SetActive(marker.gameObject, true);
				NGUITools.SetActive(markerge.gameObject, false);
			}
		}

        // Pause Game

        if(_state == State.Step3 || _state == State.Step4 || _state == State.Step5) {
            // ShowState resumed the game when this step was created, so play continues during the
            // three-second delay and pauses only once the step is visible.
            gameController.PauseGame();
        }
    }

    private void ShowState() {
        // Create instance of new gui prefab and its logic
        currentStatePrefab = null;
        if(statePrefabs[(byte)_state] != null) {
            currentStatePrefab = NGUITools.AddChild(panel, statePrefabs[(byte)_state]);

            NGUITools.SetActive(currentStatePrefab, false);

            StartCoroutine(DelayedShow());
        }

        // Setup events callback
        IView startedState = (IView)currentStatePrefab.GetComponent(typeof(IView));
        switch(_state) {
            case State.Step1:
                // Step1 pauses only the AI. The game keeps running, and the unit drop that ends
                // this step arrives through ProcessTurn.
                PauseAI();

                startedState.Back += delegate {
                    CloseTutorial(true);
                };
                break;

            case State.Step2:
                // Steps 2 to 5 resume the game when they are created, which undoes any pause left
                // by the previous step.
                gameController.ResumeGame();

                startedState.Back += delegate {
                    CloseTutorial(true);
                };
                break;

            case State.Step3:
                gameController.ResumeGame();

                // Steps 3 and 4 advance only through their Done button.
                startedState.Done += delegate {
                    state = State.Step4;
                };
                startedState.Back += delegate {
                    CloseTutorial(true);
                };
                break;

            case State.Step4:
                gameController.ResumeGame();

                startedState.Done += delegate {
                    state = State.Step5;
                };
                startedState.Back += delegate {
                    CloseTutorial(true);
                };
                break;

            case State.Step5:
                gameController.ResumeGame();

                startedState.Done += delegate {
                    CloseTutorial(false);
                };
                startedState.Back += delegate {
                    CloseTutorial(true);
                };
                break;
        }
    }

    /*
     * Utilities
     */
    private void CloseTutorial(bool skipped) {
        // The stored key makes Start destroy the tutorial in later matches.
        PlayerPrefs.SetInt("Tutorial", 1);

        Dictionary<string, string> flurryParameters = new Dictionary<string, string>();
        // A skip reports Completed as False plus the step name, for example Step3. Finishing Step5
        // reports True and no step name.
        flurryParameters.Add("Completed", skipped ? "False" : "True");
        if(skipped) {
            flurryParameters.Add("Step", _state.ToString());
        }

        FlurryAndroid.endTimedEvent("Tutorial", flurryParameters);

        // Resuming here releases any pause that steps 3 to 5 applied when they were shown.
        gameController.ResumeGame();

        Destroy(gameObject);

        // The step screen sits under the camera-side panel, not under this object, so it has to be
        // destroyed separately.
        if(currentStatePrefab != null) {
            Destroy(currentStatePrefab.gameObject);
        }
    }

}

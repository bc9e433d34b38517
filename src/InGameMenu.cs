/*
 * Drives the in-battle side menu: a holder panel that slides in and out sideways, buttons that
 * control screen recording, and sub-views (help, settings, restart, store, exit) shown one at a
 * time under the camera's view root. Button clicks set the state property. Its setter destroys the
 * current sub-view, instantiates the prefab for the new state and wires that view's Done and Back
 * events. Opening the slide pauses the game, and closing resumes it only after the slide tween
 * finishes.
 */
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class InGameMenu : MonoBehaviour
{
    /// <summary>
    /// Values double as indices into statePrefabs, so that array must follow this order, from None
    /// at 0 to Menu at 5.
    /// </summary>
    public enum State : byte
    {
        None,
        Help,
        Settings,
        Restart,
        Store,
        Menu
    }

    /// <summary>
    /// Indexed by (byte)State, so it needs an entry for each of the six states; a null entry means
    /// that state shows no view.
    /// </summary>
    public GameObject[] statePrefabs;
    /// <summary>
    /// The one live sub-view instance; HideState destroys it before the next one is created.
    /// </summary>
    GameObject currentStatePrefab = null;
    Transform holder;
    /// <summary>
    /// Tells SlideMenu which way to move the holder on its next call.
    /// </summary>
    bool menuOpen;
    State _state;
    GameObject panel;
    GameController gameController;

    GameObject engineUpper, engineLower;

	// Use this for initialization
	void Start () {
        panel = GameObject.Find("Camera/5 Views");

        gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();

        holder = transform.Find("Holder");
        UIEventListener.Get(holder.Find("HelpButton").gameObject).onClick += delegate(GameObject go) {
            state = State.Help;
        };

        // Both recording buttons are shown only when the device supports recording.
        NGUITools.SetActive(holder.Find("PauseResumeButton").gameObject, Everyplay.IsRecordingSupported());
        NGUITools.SetActive(holder.Find("StartStopButton").gameObject, Everyplay.IsRecordingSupported());
        engineUpper = holder.Find("engineup").gameObject;
        engineLower = holder.Find("enginelower").gameObject;
        // The engine objects stay hidden while the menu is closed; SlideMenu shows them on open
        // and ResumeOnComplete hides them again.
        NGUITools.SetActive(engineLower, false);
        NGUITools.SetActive(engineUpper, false);

        UIEventListener.Get(holder.Find("PauseResumeButton").gameObject).onClick += delegate(GameObject go) {
            if (Everyplay.IsPaused())
                Everyplay.ResumeRecording();
            else
                Everyplay.PauseRecording();

            checkRecordState();
        };

        UIEventListener.Get(holder.Find("StartStopButton").gameObject).onClick += delegate(GameObject go) {
            if (Everyplay.IsRecording())
                Everyplay.StopRecording();
            else
            {
                Everyplay.StartRecording();
                gameController.EveryplayFillMetadata();
            }

            checkRecordState();
        };
        UIEventListener.Get(holder.Find("MenuButton").gameObject).onClick += delegate(GameObject go) {
            state = State.Menu;
        };
        UIEventListener.Get(holder.Find("StartMenuButton").gameObject).onClick += delegate(GameObject go) {
            state = State.None;
            SlideMenu();
        };

        // Height-to-width ratio, capped at 1.5. At 1024x768 the aspect is 0.75 and the offset is
        // (810 + 1365.33) / 2 - 33 = 1054.67, so the holder starts at x = -1054.67, the same
        // closed position SlideMenu tweens back to.
        float aspect = Mathf.Min((float)Screen.height / (float)Screen.width, 1.5f);
        float offset = (810.0f + 1024.0f / aspect) / 2.0f - 33.0f;

        holder.localPosition = new Vector3(-offset, 0, 0);

        menuOpen = false;
        state = State.None;
	}

    /// <summary>
    /// Re-reads the recording state and sets each button's label and icon to the action it will
    /// perform next, so it must run after every pause, resume, start or stop.
    /// </summary>
    private void checkRecordState()
    {
        UILabel PRLabel = holder.Find("PauseResumeButton/Label").GetComponent<UILabel>();
        UISprite PRIcon = holder.Find("PauseResumeButton/Icon").GetComponent<UISprite>();
        UILabel SSLabel = holder.Find("StartStopButton/Label").GetComponent<UILabel>();
        UISprite SSIcon = holder.Find("StartStopButton/Icon").GetComponent<UISprite>();

        if (Everyplay.IsPaused())
        {
            PRLabel.text = "resume";
            PRIcon.spriteName = "resume_record_icon";
        }
        else
        {
            PRLabel.text = "pause";
            PRIcon.spriteName = "pause_record_icon";
        }

        if (Everyplay.IsRecording())
        {
            SSLabel.text = "stop";
            SSIcon.spriteName = "stop_record_icon";
        }
        else
        {
            SSLabel.text = "record";
            SSIcon.spriteName = "start_record_icon";
        }
    }

    /// <summary>
    /// Toggles the holder between open and closed. With aspect 0.75 the open x is (1365.33 - 810) /
    /// 2 = 277.67 and the closed x is -1054.67. Both are recomputed on each call, so a changed
    /// screen size is picked up.
    /// </summary>
    void SlideMenu()
    {
        UISprite startMenuButton = holder.Find("StartMenuButton/Background").GetComponent<UISprite>();
        checkRecordState();

        float aspect = Mathf.Min((float)Screen.height / (float)Screen.width, 1.5f);

        if (!menuOpen)
        {
            // Completing any running tween first keeps two tweens from driving localPosition at
            // once when the button is pressed mid-slide.
            HOTween.Complete(holder);
            HOTween.To(holder, 1, new TweenParms().Prop("localPosition", new Vector3((1024.0f / aspect - 810.0f) / 2.0f, 0, 0)).Ease(EaseType.EaseOutQuint).AutoKill(true));

            startMenuButton.spriteName = "menu_out";
            menuOpen = true;
            // The game pauses as soon as the menu opens, while resuming waits for the closing
            // tween.
            gameController.PauseGame();
            NGUITools.SetActive(engineLower, true);
            NGUITools.SetActive(engineUpper, true);
        }
        else
        {
            HOTween.Complete(holder);
            // ResumeGame is deferred to OnComplete, so play restarts only once the slide back to
            // the closed position has finished.
            HOTween.To(holder, 1, new TweenParms().Prop("localPosition", new Vector3(-((810.0f + 1024.0f / aspect) / 2.0f - 33.0f), 0, 0)).Ease(EaseType.EaseOutQuint).AutoKill(true).OnComplete(ResumeOnComplete));

            startMenuButton.spriteName = "menu_in";
            menuOpen = false;
        }
    }

    void ResumeOnComplete()
    {
        gameController.ResumeGame();
        NGUITools.SetActive(engineLower, false);
        NGUITools.SetActive(engineUpper, false);
    }

    /// <summary>
    /// Unity defers Destroy to the end of the frame, so the old view may still exist while
    /// ShowState adds the new one.
    /// </summary>
    void HideState(State nextState)
    {
        if (currentStatePrefab != null)
        {
            Destroy(currentStatePrefab);
        }
    }

    /// <summary>
    /// Instantiates the prefab for the current state under the view root and subscribes to its Done
    /// and Back events; a state with no prefab returns early with currentStatePrefab null.
    /// </summary>
    void ShowState()
    {
        currentStatePrefab = null;

        if (statePrefabs[(byte)_state] != null)
        {
            currentStatePrefab = NGUITools.AddChild(panel, statePrefabs[(byte)_state]);
        }

        if (currentStatePrefab == null) return;

        // Each prefab must carry a component that implements IView; otherwise view is null and the
        // subscriptions below throw.
        IView view = (IView)currentStatePrefab.GetComponent(typeof(IView));

        // For the Help, Settings, Restart and Store views, both Done and Back return to
        // State.None, which removes the view.
        if (_state == State.Help)
        {
            view.Done += delegate()
            {
                state = State.None;
            };

            view.Back += delegate()
            {
                state = State.None;
            };
        }
        else if (_state == State.Settings)
        {
            view.Done += delegate()
            {
                state = State.None;
            };

            view.Back += delegate()
            {
                state = State.None;
            };
        }
        else if (_state == State.Restart)
        {
            view.Done += delegate()
            {
                state = State.None;
            };

            view.Back += delegate()
            {
                state = State.None;
            };
        }
        else if (_state == State.Store)
        {
            view.Done += delegate()
            {
                state = State.None;
            };

            view.Back += delegate()
            {
                state = State.None;
            };
        }
        else if (_state == State.Menu)
        {
            // Confirming exit stops any running recording, ends the timed "Battle" analytics event
            // with status Exit, and loads the FirstMenu scene.
            view.Done += delegate()
            {
                if (Everyplay.IsRecording())
                    Everyplay.StopRecording();

                Dictionary<string, string> endEventParams = new Dictionary<string, string>();
                endEventParams.Add("Status", "Exit");
                FlurryAndroid.endTimedEvent("Battle", endEventParams);
                
                Application.LoadLevel("FirstMenu");
            };

            view.Back += delegate()
            {
                state = State.None;
            };

            // The Menu prefab's view must be an AlarmPopup, because its text is set here from a
            // localization key.
            AlarmPopup pop = view as AlarmPopup;
            pop.setAlarmText(Localization.Localize("endbattlepopup1"));
        }
    }


    /// <summary>
    /// The setter is private and runs synchronously. It destroys the old view, stores the new value
    /// and then builds the new view, in that order, because ShowState reads _state.
    /// </summary>
    public State state
    {
        get { return _state; }

        private set 
        {
            HideState(value);

            _state = value;

            ShowState();
        }
    }
}

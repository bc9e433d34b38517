/*
 * Runs the game-mode menu. Start wires each button, binds the record checkbox to a saved
 * preference, creates one hidden shared alarm popup, clears leftover match objects and adds the
 * rate popup. Mode buttons go straight to their scene once the Tutorial preference exists.
 * Otherwise they show a popup offering the tutorial, and showing that prompt sets the preference,
 * so it appears only once. New Campaign asks before discarding a saved campaign, and its No answer
 * removes the handlers that prompt added.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameMenu : MonoBehaviour {

    public GameObject alarmPopupPrefab;
    public GameObject ratePopupPrefab;
    /// <summary>
    /// A single popup instance is reused by both prompts, and each prompt attaches its own handlers
    /// to its Done and Back events.
    /// </summary>
    private AlarmPopup alarmPopup;

    private bool doNotShowTutorial;

    void Start() {
        UIEventListener.Get(transform.Find("Onlineduelbutton").gameObject).onClick += OnlineButtonClick;
        UIEventListener.Get(transform.Find("Ondeviceduelbutton").gameObject).onClick += OnDeviceButtonClick;
        UIEventListener.Get(transform.Find("Singlebattlebutton").gameObject).onClick += SinglebattleButtonClick;
        UIEventListener.Get(transform.Find("mainmenubutton").gameObject).onClick += MenuButtonClick;
        UIEventListener.Get(transform.Find("buygamestorebutton").gameObject).onClick += StoreButtonClick;
        UIEventListener.Get(transform.Find("Newcampaignbutton").gameObject).onClick += NewCampaignButtonClick;
        UIEventListener.Get(transform.Find("Resumecampaignbutton").gameObject).onClick += ResumeCampaignButtonClick;
        UIEventListener.Get(transform.Find("Quickplaybutton").gameObject).onClick += QuickPlayButtonClick;

        UICheckbox recCheckbox = transform.Find("REC Button").GetComponent <UICheckbox>();
        NGUITools.SetActive(recCheckbox.gameObject, Everyplay.IsRecordingSupported());
        // The checkbox reflects only whether the key exists and never reads its stored value, so
        // unchecking deletes the key rather than storing 0.
        recCheckbox.isChecked = PlayerPrefs.HasKey("EveryplayRecord");
        recCheckbox.onStateChange += delegate (bool state) {
            if(state)
                PlayerPrefs.SetInt("EveryplayRecord", 1);
            else
                PlayerPrefs.DeleteKey("EveryplayRecord");
        };

        UIPanel panel = GameObject.Find("Anchor/Popup").GetComponent<UIPanel>();
        GameObject go = NGUITools.AddChild(panel.gameObject, alarmPopupPrefab);
        alarmPopup = go.GetComponent <AlarmPopup>();
        // Created inactive so that it stays hidden until a prompt activates it.
        NGUITools.SetActive(alarmPopup.gameObject, false);

        Cleanup();
        MusicController.Play("assaultwave");

        NGUITools.AddChild(panel.gameObject, ratePopupPrefab);
    }

    void OnDestroy() {
        alarmPopup = null;
    }

    /// <summary>
    /// Destroys any MatchData, MatchSetup or Communication-tagged object found, then frees unused
    /// assets and forces a garbage collection.
    /// </summary>
    void Cleanup () {
        MatchData matchData = (MatchData)FindObjectOfType(typeof(MatchData));
            
        if(matchData != null) {
            Destroy(matchData.gameObject);
        }
        
        MatchSetup matchSetup = (MatchSetup)FindObjectOfType(typeof(MatchSetup));
            
        if(matchSetup != null) {
            Destroy(matchSetup.gameObject);
        }
        
        GameObject go = GameObject.FindGameObjectWithTag("Communication");
        
        if(go != null) {
            Destroy(go);
        }
        
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    void ShowTutorialPopup(string scene) {
        NGUITools.SetActive(alarmPopup.gameObject, true);
        alarmPopup.setAlarmText(Localization.Localize("tutorialpopup1"));

        alarmPopup.Done += delegate {
            Dictionary<string, string> tutorialAccepted = new Dictionary<string, string>();
            tutorialAccepted.Add("Accepted", "Yes");
            FlurryAndroid.logEvent("TutorialPopup", tutorialAccepted);

            Application.LoadLevel("TutorialPlay");
        };

        // Each call adds another Done and Back handler and none are removed. Repeated prompts stack
        // handlers, and every Back handler loads its own scene.
        alarmPopup.Back += delegate {
            Dictionary<string, string> tutorialAccepted = new Dictionary<string, string>();
            tutorialAccepted.Add("Accepted", "No");
            FlurryAndroid.logEvent("TutorialPopup", tutorialAccepted);

            TransitionController.TransitionForward();
            Application.LoadLevel(scene);
        };

        // Set as soon as the prompt is shown rather than on an answer, so later clicks skip the
        // prompt even if no answer was given.
        PlayerPrefs.SetInt("Tutorial", 1);
    }

    void ShowNewCampaignPopup(string scene) {
        NGUITools.SetActive(alarmPopup.gameObject, true);
        alarmPopup.setAlarmText(Localization.Localize("alarmpopup1"));

        // No takes both handlers off again, so a later prompt does not run them too.
        System.Action done = delegate {
            // Yes erases the saved campaign keys, so the campaign scene starts fresh.
            PlayerPrefs.DeleteKey("CampaignSide");
            PlayerPrefs.DeleteKey("CampaignMap");
            PlayerPrefs.DeleteKey("hardCampaign");

            TransitionController.TransitionForward();
            Application.LoadLevel(scene);
        };
        alarmPopup.Done += done;

        // back is declared as null first so that the delegate can refer to itself when it
        // unsubscribes.
        System.Action back = null;
        back = delegate {
            alarmPopup.Done -= done;
            alarmPopup.Back -= back;
            NGUITools.SetActive(alarmPopup.gameObject, false);
        };
        alarmPopup.Back += back;
    }

    void OnlineButtonClick (GameObject go) {
        // Only the key's existence is checked; its value does not matter.
        if(PlayerPrefs.HasKey("Tutorial")) {
            TransitionController.TransitionForward();
            Application.LoadLevel("Online");
        } else {
            ShowTutorialPopup("Online");
        }
    }

    void OnDeviceButtonClick (GameObject go) {
        if(PlayerPrefs.HasKey("Tutorial")) {
            TransitionController.TransitionForward();
            Application.LoadLevel("SameDevice");
        } else {
            ShowTutorialPopup("SameDevice");
        }
    }

    void SinglebattleButtonClick (GameObject go) {
        if(PlayerPrefs.HasKey("Tutorial")) {
            TransitionController.TransitionForward();
            Application.LoadLevel("Single");
        } else {
            ShowTutorialPopup("Single");
        }
    }

    void NewCampaignButtonClick (GameObject go) {
        // CampaignSide marks a saved campaign, and only then is overwriting it confirmed.
        if(PlayerPrefs.HasKey("CampaignSide")) {
            ShowNewCampaignPopup("SingleCampaign");
        } else {
            // The remaining keys are cleared as well, so no map or difficulty carries into the new
            // campaign.
            PlayerPrefs.DeleteKey("CampaignSide");
            PlayerPrefs.DeleteKey("CampaignMap");
            PlayerPrefs.DeleteKey("hardCampaign");

            TransitionController.TransitionForward();
            Application.LoadLevel("SingleCampaign");
        }
    }

    void ResumeCampaignButtonClick (GameObject go) {
        // Resume loads the campaign scene without touching the saved keys, so that scene works
        // from whatever they hold.
        TransitionController.TransitionForward();
        Application.LoadLevel("SingleCampaign");
    }

    void QuickPlayButtonClick (GameObject go) {
        if(PlayerPrefs.HasKey("Tutorial")) {
            // Unlike the other modes, Quick Play loads without the forward transition.
            Application.LoadLevel("QuickPlay");
        } else {
            ShowTutorialPopup("QuickPlay");
        }
    }

    void MenuButtonClick (GameObject go) {
        // Returning to the first menu uses the reverse transition.
        TransitionController.TransitionBack();
        Application.LoadLevel("FirstMenu");
    }

    void StoreButtonClick (GameObject go) {
        TransitionController.TransitionForward();
        Application.LoadLevel("Store");
    }

}

/*
 * Hosts three views (rankings, statistics and archive), loaded one at a time from Resources paths
 * indexed by the state. Done cycles forward from Rankings to Statistics to Archive and back to
 * Rankings, and Back cycles the other way. Each change is deferred to the end of the frame, with a
 * forward transition around the swap.
 */
using System.Collections;
using UnityEngine;

public class Others : MonoBehaviour
{
    public enum State : byte
    {
        Rankings,
        Statistics,
        Archive
    }

    public string[] stateResource;
    GameObject currentStatePrefab = null;
    State _state;

    void Start()
    {
        // This only schedules the state change, so the data reload below is requested before the
        // first view is built.
        state = State.Rankings;

        PlayGameServices.reloadAchievementAndLeaderboardData();
    }

    void HideState(State nextState)
    {
        if (currentStatePrefab != null)
        {
            Destroy(currentStatePrefab);
            Resources.UnloadUnusedAssets();
        }
    }

    void ShowState()
    {
        GameObject panel = GameObject.Find("Anchor/Panel");

        // Records whether a view was replaced, so LoadingComplete is called only to close the
        // TransitionForward started for that view.
        bool statePrefabHadValue = currentStatePrefab != null;
        currentStatePrefab = null;

        if (stateResource[(byte)_state] != null)
        {
            currentStatePrefab = NGUITools.AddChild(panel, (GameObject)Resources.Load(stateResource[(byte)_state]));
        }

        if (statePrefabHadValue)
        {
            TransitionController.LoadingComplete();
        }

        // The loaded prefab must have a component that implements IView; the Done and Back wiring
        // below depends on it.
        IView view = (IView)currentStatePrefab.GetComponent(typeof(IView));

        if (_state == State.Rankings)
        {
            view.Done += delegate()
            {
                state = State.Statistics;
            };

            view.Back += delegate()
            {
                state = State.Archive;
            };
        }
        else if (_state == State.Statistics)
        {
            view.Done += delegate()
            {
                state = State.Archive;
            };

            view.Back += delegate()
            {
                state = State.Rankings;
            };
        }
        else if (_state == State.Archive)
        {
            view.Done += delegate()
            {
                state = State.Rankings;
            };

            view.Back += delegate()
            {
                state = State.Statistics;
            };
        }
    }

    #region Delayed State Change

    IEnumerator DelayedStateChange(
        State value
    )
    {
        if (currentStatePrefab != null)
        {
            TransitionController.TransitionForward();
        }

        // For the first state no view exists yet, so no transition is started here and none is
        // completed in ShowState.
        yield return new WaitForEndOfFrame();

        HideState(value);

        _state = value;

        ShowState();
    }

    #endregion Delayed State Change

    #region State Property

    public State state
    {
        get { return _state; }

        private set
        {
            StartCoroutine(DelayedStateChange(value));
        }
    }

    #endregion State Property
}

/*
 * Component declaring two parameterless events, Started and Stopped, for other code to subscribe
 * to.
 */
using UnityEngine;
using System;

[AddComponentMenu ("Evtabex/Communication/Game Center")]
public class GameCenterComm : MonoBehaviour
{
    public event Action Started;
    public event Action Stopped;
}

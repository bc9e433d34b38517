/*
 * Holds a turn number, its command list and a done flag per player byte id; isTurnDone ANDs all
 * flags, so no entries reads as done.
 */
using UnityEngine;
using System.Collections.Generic;
using Games.Fighters;


public class Turn
{
  public readonly int turn;
  public readonly List<ICmd> commands;
  public readonly Dictionary<byte, bool> playerDone;

  public Turn(int turn)
  {
    this.turn = turn;
    commands = new List<ICmd>();
    playerDone = new Dictionary<byte, bool>();
  }

  public bool isTurnDone() {
    bool done = true;
    foreach(bool d in playerDone.Values) {
      done &= d;
    }
    return done;
  }
}

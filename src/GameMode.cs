/*
 * Game modes backed by a byte, so a mode fits in one byte.
 */
using System;
public enum GameMode : byte { Single, SingleCampaign, Online, SameDevice }

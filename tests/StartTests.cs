using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : EngineTest
{
	[Fact]
	public void StartGoesThroughIntroToFirstMenuOnATap()
	{
		Load("Init");
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Intro", 2f));
		EngineHost.Frame();
		Assert.Equal("English", Localization.instance.currentLanguage);
		Tap("/UI Root (2D)/Camera/Panel/tap");
		EngineHost.Frame();
		Assert.Equal("FirstMenu", Application.loadedLevelName);
		Assert.NotNull(Object.FindObjectOfType(typeof(FirstMenu)));
	}

	[Fact]
	public void IntroMovesOnByItselfAfterTwelveSeconds()
	{
		Load("Intro");
		EngineHost.RunSeconds(11.5f);
		Assert.Equal("Intro", Application.loadedLevelName);
		EngineHost.RunSeconds(1f);
		Assert.Equal("FirstMenu", Application.loadedLevelName);
	}
}

public class LockstepDataTests
{
	[Fact]
	public void CircularBufferOverwritesTheOldestSlot()
	{
		var pings = new CircularBuffer<float>(3);
		foreach (float ping in new float[] { 1, 2, 3, 4 }) pings.Add(ping);
		Assert.Equal(new float[] { 4, 2, 3 }, pings.Cast<float>().ToArray());
		Assert.Contains(4f, pings);
		Assert.DoesNotContain(1f, pings);
	}

	[Fact]
	public void UnitDropSurvivesTheTripThroughBytes()
	{
		var drop = new CmdUnitDrop { header = PacketType.CmdUnitDrop, player = 1, turn = 7, id = 32768, type = 3, wx = -640, wy = 12, wz = 2000 };
		byte[] bytes = ByteUtils.StructToBytes(drop);
		Assert.Equal((byte)PacketType.CmdUnitDrop, bytes[0]);
		CmdUnitDrop back = ByteUtils.ByteArrayToStructure<CmdUnitDrop>(bytes);
		Assert.Equal(drop, back);
	}

	[Fact]
	public void TurnIsDoneOnlyWhenEveryPlayerIs()
	{
		var turn = new Turn(3);
		Assert.True(turn.isTurnDone());
		turn.playerDone[0] = true;
		turn.playerDone[1] = false;
		Assert.False(turn.isTurnDone());
		turn.playerDone[1] = true;
		Assert.True(turn.isTurnDone());
	}
}

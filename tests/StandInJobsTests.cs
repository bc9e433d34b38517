using UnityEngine;
using Xunit;

public class StandInJobsTests : EngineTest
{
	[Fact]
	public void MusicCrossFadesIntoTheNextTrackAndStopsWhenMuted()
	{
		Load("Init");
		MusicController.Play("allied");
		EngineHost.RunSeconds(1.1f);
		AudioSource allied = GameObject.Find("Music: allied").GetComponent<AudioSource>();
		Assert.Equal(1f, allied.volume, 3);
		Assert.True(allied.isPlaying);

		MusicController.Play("axis");
		EngineHost.RunSeconds(0.5f);
		AudioSource axis = GameObject.Find("Music: axis").GetComponent<AudioSource>();
		Assert.InRange(axis.volume, 0.4f, 0.6f);
		Assert.InRange(allied.volume, 0.4f, 0.6f);
		EngineHost.RunSeconds(0.6f);
		Assert.Equal(1f, axis.volume, 3);
		Assert.True(allied == null);

		MusicController.muted = true;
		EngineHost.RunSeconds(1.1f);
		Assert.True(axis == null);
		MusicController.Play("allied");
		EngineHost.Frame();
		Assert.Null(GameObject.Find("Music: allied"));
		Assert.Null(EngineHost.LastException);
	}

	[Fact]
	public void LoopbackSortsPlayerIdsAndCollectsSelectionsAndTurns()
	{
		LoopbackComm comm = new GameObject("comm").AddComponent<LoopbackComm>();
		comm.registerLocalPlayer("ZBot1");
		comm.registerLocalPlayer("Player1");
		comm.setupPlayersAndStart();
		EngineHost.Frame();
		// ids are given only once someone listens for Started
		bool started = false;
		comm.Started += delegate { started = true; };
		EngineHost.Frame();
		Assert.True(started);
		Assert.Equal(0, comm.getPlayerId("Player1"));
		Assert.Equal(1, comm.getPlayerId("ZBot1"));
		Assert.Equal("ZBot1", comm.getPlayerName(1));

		comm.txPlayerSelections(new PlayerSelections { player = 1, nation = 1 });
		Assert.False(comm.hasAllPlayerSelections());
		comm.txPlayerSelections(new PlayerSelections { player = 0, nation = 0 });
		Assert.True(comm.hasAllPlayerSelections());
		Assert.Equal(2, comm.getPlayerSelections().Length);

		CmdUnitDrop drop = new CmdUnitDrop { header = PacketType.CmdUnitDrop, player = 0, turn = 4, id = 5 };
		comm.txCmd(drop);
		comm.txTurnDone(4, 0);
		Assert.Equal(drop, comm.getTurn(4).commands[0]);
		Assert.False(comm.getTurn(4).isTurnDone());
		comm.txTurnDone(4, 1);
		Assert.True(comm.getTurn(4).isTurnDone());
		Assert.Empty(comm.getTurn(5).commands);
	}

	[Fact]
	public void PlayerSelectionsReadBackFromTheirFortyNineBytes()
	{
		var sel = new PlayerSelections { header = PacketType.PlayerSelections, player = 1, nation = 1, unitCount = 2,
			units = new ushort[] { 10, 300, 0, 0, 0, 0, 0, 0, 0, 7 }, commandCount = 1,
			commands = new ushort[] { 11, 0, 0, 0, 0, 0, 0, 0, 0, 0 }, randomSeed = 65000, bot = true };
		byte[] bytes = sel.Serialize();
		Assert.Equal(49, bytes.Length);
		Assert.Equal((byte)PacketType.PlayerSelections, bytes[0]);
		Assert.Equal(2, bytes[4]);
		Assert.Equal(1, bytes[25]);

		var back = new PlayerSelections();
		back.Deserialize(bytes);
		Assert.Equal(sel.player, back.player);
		Assert.Equal(sel.nation, back.nation);
		Assert.Equal(sel.unitCount, back.unitCount);
		Assert.Equal(sel.units, back.units);
		Assert.Equal(sel.commandCount, back.commandCount);
		Assert.Equal(sel.commands, back.commands);
		Assert.Equal(sel.randomSeed, back.randomSeed);
		Assert.True(back.bot);
		Assert.Equal(PacketType.PlayerSelections, back.header);
	}
}

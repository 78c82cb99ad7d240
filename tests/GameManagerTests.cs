/*
 * Checks GameManager rules on a fresh engine for each test. TestGame.Fresh seeds the save under
 * the given keys before GameManager.Instance is read, so each assertion can compare the in-memory
 * tables with what the encrypted prefs hold.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules of GameManager that the scenes rest on.
/// </summary>
public class GameManagerTests {
	static GameManager Restart () {
		EngineHost.Reset();
		return GameManager.Instance;
	}

	[Fact]
	public void PackItemsStopAtZero () {
		TestGame.Fresh(("outfit", "{\"torch\":2}"), ("pvpitems", "{\"rifle\":1}"));
		GameManager gm = GameManager.Instance;
		// Taking 2 of 2 torches leaves 0 in memory, but with a false last argument the save still
		// holds 2. The next call, without that argument, saves both entries in insertion order.
		// Taking 3 of 1 rifle stops at 0.
		gm.addOutfit("torch", -2, false);
		Assert.Equal(0, gm.outfit["torch"]);
		Assert.Contains("\"torch\":2", EncryptedPlayerPrefs.GetString("outfit", "{}"));
		gm.addOutfit("cured meat", 10);
		Assert.Equal("{\"torch\":0,\"cured meat\":10}", EncryptedPlayerPrefs.GetString("outfit", "{}"));
		gm.addPvpitems("rifle", -3, true);
		Assert.Equal("{\"rifle\":0}", EncryptedPlayerPrefs.GetString("pvpitems", ""));
	}

	[Fact]
	public void SoundsFollowTheSettings () {
		TestGame.Fresh(("game", "{\"music\":0,\"effect\":0}"));
		GameManager gm = GameManager.Instance;
		AudioClip clip = Resources.Load("Sounds/zem", typeof(AudioClip)) as AudioClip;
		gm.Bg_sound(clip);
		Assert.True(gm.BgAudio.isPlaying && gm.BgAudio.mute);
		gm.Effect_sound(clip);
		Assert.DoesNotContain(gm.EffectAudios, a => a.isPlaying);
		gm.setGame("effect", 1);
		gm.Effect_sound(clip);
		gm.Effect_sound(clip);
		Assert.Equal(2, gm.EffectAudios.Count(a => a.isPlaying));
		gm.Effect_soundStop();
		Assert.DoesNotContain(gm.EffectAudios, a => a.isPlaying);
	}

	[Fact]
	public void ThievesStealFromTheWorkCycle () {
		// With one thief, 1 wood and 1 iron end up in stolen. Fur is not in the stores, so it gets
		// no entry. The stolen iron still reads 1 after a restart.
		TestGame.Fresh(("workers", "{\"gatherer\":3,\"hunter\":2,\"idle\":5}"), ("stores", "{\"wood\":9,\"iron\":40}"), ("game", "{\"thieves\":1}"));
		GameManager gm = GameManager.Instance;
		gm.updateVillageIncome();
		Assert.Equal(11, gm.getStore("wood"));
		Assert.Equal(39, gm.getStore("iron"));
		Assert.Equal(1f, gm.stolen["wood"]);
		Assert.Equal(1f, gm.stolen["iron"]);
		Assert.False(gm.stolen.ContainsKey("fur"));
		Assert.Equal(1, Restart().stolen["iron"]);
	}

	[Fact]
	public void PostErrorOnlyWithoutReply () {
		TestGame.Fresh();
		// Redirecting the host suffix to a closed local port makes the request fail without a
		// reply, so only the error callback should run.
		EngineHost.Redirects["playfabapi.com"] = "http://127.0.0.1:1";
		string done = null, error = null;
		GameManager.Instance.POST("https://t.playfabapi.com/Client/GetUserData", new Dictionary<string, object>(), s => done = s, true, s => error = s);
		EngineHost.Run(0.2f);
		Assert.Null(done);
		Assert.NotNull(error);
	}
}

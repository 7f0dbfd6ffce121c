// Scenes 3 to 6: the level menus, through the example's scenes.
using UnityEngine;
using Xunit;

public class LevelMenuTests {
	// The group 1 menu with the first level played: time, moves, spins, a silver medal and flat view.
	static void Group1Menu() {
		// Records for rod (level 0) and hook (level 1) of group 1; hook has moves and a challenge
		// medal but no time.
		Support.Scene(3, ("rod_time", 72.5f), ("rod_moves", 3), ("rod_spins", 2), ("rod_challenge", 1f), ("rod_impossible", 9f),
			("hook_moves", 7), ("hook_challenge", 2f));
		Host.Frames(1);
	}

	[Fact]
	public void PlayedLevelsShowTheirVariantTheirRecordsMedalsAndTheGroupTotals() {
		Group1Menu();
		Assert.Null(GameObject.Find("01_lvl"));
		Assert.NotNull(GameObject.Find("01_lvl_s"));
		Assert.NotNull(GameObject.Find("02_lvl"));
		Assert.Null(GameObject.Find("02_lvl_s"));
		Assert.Equal("4072", Support.Get<SpriteText>("TotalTime").Text);
		Assert.Equal("3010", Support.Get<SpriteText>("TotalMoves").Text);

		genLevelManager glm = Support.Get<genLevelManager>("LevelManager");
		Assert.Equal(5, glm.GetSelectedLevelBase());
		Assert.Equal("1m 12.5s", glm.GetLevelTime(0));
		Assert.Equal("-", glm.GetLevelTime(1));
		Assert.True(glm.HasGoldMedal(0) && glm.HasCrossMedal(0));
		Assert.False(glm.HasGoldMedal(1) || glm.HasCrossMedal(1));

		Host.Call("LevelManager", "ShowLevelInfo", "0");
		Assert.Equal("rod", Support.Get<GUIText>("InfoName").text);
		Assert.Equal("3", Support.Get<GUIText>("InfoMoves").text);
		Assert.Equal("silver", Support.Get<GUITexture>("StampTimed").texture.name);
		Assert.True(Support.Get("StampFlat").active && Support.Get("InfoPlayTimed").active);
		Host.Call("LevelManager", "ShowLevelInfo", "1");
		Assert.Equal("bronze", Support.Get<GUITexture>("StampTimed").texture.name);
		Assert.False(Support.Get("StampFlat").active || Support.Get("InfoPlayTimed").active);
		Assert.Equal("-", Support.Get<GUIText>("InfoTime").text);
	}

	[Fact]
	public void ALevelButtonOpensItsDetailAndPlayStartsItInTheChosenMode() {
		Group1Menu();
		Assert.NotNull(Support.Get("01_lvl_s").transform.Find("dot_01"));
		Assert.Null(Support.Get("02_lvl").transform.Find("dot_01"));
		Assert.Null(Support.Get("02_lvl").transform.Find("dot_02"));
		Host.Tap("02_lvl");
		Assert.True(Support.Get<UIPanel>("detailPanel").shown);
		Assert.Equal("hook", Support.Get<SpriteText>("DetailName").Text);
		Assert.Equal("7", Support.Get<SpriteText>("DetailMoves").Text);
		Assert.False(Support.Get("MedalGold").renderer.enabled);
		Host.Tap("CloseDetail");
		Assert.True(Support.Get<UIPanel>("levelsPanel").shown);

		Host.Tap("01_lvl_s");
		Assert.Equal("1m 12.5s", Support.Get<SpriteText>("DetailTime").Text);
		Assert.True(Support.Get("MedalGold").renderer.enabled && Support.Get("MedalCross").renderer.enabled);
		Host.Tap("PlayFlat");
		Host.Call("LevelGo", "PlayLevel");
		Host.Frames(50);
		Assert.Equal(3, Application.loadedLevel);
		Host.Frames(20);
		Assert.Equal(2, Application.loadedLevel);
		Assert.Equal(5, PlayerPrefs.GetInt("levelToLoad"));
		Assert.Equal(1, PlayerPrefs.GetInt("impossibleMode"));
		Assert.Equal(0, PlayerPrefs.GetInt("challengeMode"));
		Assert.Equal(1, PlayerPrefs.GetInt("freePlay"));
		Host.Frames(1);
		Assert.True(Support.Get<SpinMenuItem>("SpinMenu").pCamera.orthographic);
	}
}

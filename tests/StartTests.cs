/*
 * Walks one route through the host's scenes: the map from Title, a stage from the map by touch and
 * the play button, then Battle from the map's side menu.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void TheHostGoesFromTheFirstSceneToTitleMapLevelAndBattle()
	{
		World.Load("Title");
		Assert.Equal("Title", Application.loadedLevelName);
		// Full hearts and no cleared stages, so the first stage can be started.
		Vars.myHeart = Vars.maxHeart;
		Vars.clearStage = 0;
		World.Do("click TitleManager gotoMain", "wait 1");
		Assert.Equal("Main", Application.loadedLevelName);
		World.Do("touch 404 170", "wait 1", "click Panel_Stage startStage playBtn", "wait 2");
		Assert.Equal("GamePlay", Application.loadedLevelName);
		Assert.NotNull(GameObject.Find("bubble_0_0"));
		World.Load("Main");
		World.SideMenu("battle");
		World.Do("wait 1");
		Assert.Equal("Battle", Application.loadedLevelName);
	}
}

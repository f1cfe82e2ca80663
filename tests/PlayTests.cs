using System;
using UnityEngine;
using Xunit;

public class PlayTests
{
	[Fact]
	public void Scratch()
	{
		World.Load("Main");
		Vars.stage = 2; Vars.clearStage = 300; Vars.myRuby = 5; Vars.myItem_3 = 0;
		Singleton<Levels>.Instance.Load();
		World.Load("GamePlay");
		World.Do("wait 5", "click Panel_GameUI useItem itemBtn_3", "wait 1", "click Panel_BuyItem buyItem", "wait 1", "click Panel_notEnough close");
		for (int i = 0; i < 20; i++) {
			var shop = GameObject.Find("Panel_Shop");
			Console.WriteLine("shop " + shop.transform.localPosition + " ui " + GameObject.Find("Panel_GameUI").transform.localPosition);
			World.Do("wait 0.1");
		}
	}
}

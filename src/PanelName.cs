/// <summary>
/// Panel names; Panel_UI_Side hands some of them to MenuManager.changeMenu.
/// </summary>
public enum PanelName
{
	Map,
	Roulette,
	Bomb,
	Shop,
	Collection,
	Info,
	Stage,
	Reward
}

// Config values used where the backend's config lacks a key.
public static class DefaultSettings {
	public const string CoinsCostAmmount = "100,300,1000";
	public const int FreeGiftAmmount = 50;
	public const int VideoRewardAmmount = 25;
	public const int SkipCost = 100;
	public const string GUN_COST = "250";
}

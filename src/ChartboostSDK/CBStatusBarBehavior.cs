/*
 * Status-bar behaviours, numbered from Ignore = 0 (the default) to Respect = 2.
 */
namespace ChartboostSDK {
	public enum CBStatusBarBehavior {
		Ignore    = 0,
		RespectButtons = 1,
		Respect = 2
	}
}

/*
 * Logging verbosity levels, numbered in order from None = 0 to All = 3.
 */
namespace Analytics {
	public enum LogLevel {
		None       = 0,
		CriticalOnly = 1,
		Debug      = 2,
		All        = 3
	}
}

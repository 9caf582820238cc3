/*
 * Outcome codes for recording an analytics event, numbered from Failed = 0 to LoggingDelayed = 5.
 */
namespace Analytics {
	public enum EventRecordStatus {
		Failed = 0,
		Recorded = 1,
		UniqueCountExceeded = 2,
		ParamsCountExceeded = 3,
		LogCountExceeded = 4,
		LoggingDelayed = 5,
	}
}

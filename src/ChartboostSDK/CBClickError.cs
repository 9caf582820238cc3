/*
 * Click error reasons, numbered explicitly from UriInvalid = 0 to Internal = 3.
 */
namespace ChartboostSDK {
	public enum CBClickError {
		UriInvalid = 0,
		UriUnrecognized = 1,
		AgeGateFailure = 2,
		Internal = 3,
	}
}

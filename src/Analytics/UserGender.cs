/*
 * User gender values; None = 0 is also the enum's default value.
 */
namespace Analytics {
	public enum UserGender {
		None       = 0,
		Male       = 1,
		Female     = 2
	}
}

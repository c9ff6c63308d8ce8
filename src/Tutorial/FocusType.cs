/*
 * Four tutorial focus kinds; NONE is zero, so it is the default.
 */
namespace Tutorial
{
	public enum FocusType
	{
		NONE,
		SELECT,
		INFO,
		UI
	}
}

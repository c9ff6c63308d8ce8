/*
 * Three UI states; NONE is zero and is the default, followed by SELECTED and HOVER.
 */
namespace MapEditor
{
	public enum UIState
	{
		NONE,
		SELECTED,
		HOVER
	}
}

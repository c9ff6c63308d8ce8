namespace MainMenu
{
	/// <summary>
	/// Base type for data passed to a page when it opens; it carries no fields of its own.
	/// </summary>
	public class PageContent
	{
	}
}

/*
 * Page content carrying only the chosen game type to the opened page.
 */
namespace MainMenu
{
	public class GameTypeContent : PageContent
	{
		public GameType _type;
	}
}

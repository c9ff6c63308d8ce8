namespace MainMenu
{
	/// <summary>
	/// Carries the chosen map to the setup page; _file holds the map XML text.
	/// </summary>
	public class ScenarioContent : PageContent
	{
		public GameType _type;
		public string _name;
		public string _size;
		public string _file;
	}
}

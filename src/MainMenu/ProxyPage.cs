namespace MainMenu
{
	/// <summary>
	/// Forwards Open and Close to _master, passing its own game type, so one page serves several
	/// menu entries.
	/// </summary>
	public class ProxyPage : PageController
	{
		public GameType _type;
		public PageController _master;
		public override void Open(PageContent content)
		{
			GameTypeContent typeContent = new GameTypeContent
			{
				_type = this._type
			};
			this._master.Open(typeContent);
		}
		public override void Close()
		{
			this._master.Close();
		}
	}
}

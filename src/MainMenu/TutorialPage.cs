using System.Xml;
using UnityEngine;

namespace MainMenu
{
	/// <summary>
	/// Starts the tutorial map straight away. Its players are fixed (the human and the scripted
	/// TutorialComputer), so it skips the setup page, whose PlayersTable.Adapt would turn the
	/// opponent into a plain computer and which would want two humans for a non-single game type.
	/// </summary>
	public class TutorialPage : PageController
	{
		public override void Open(PageContent content)
		{
			base.Open(content);
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.LoadXml((UnityEngine.Resources.Load("maps/tutorial") as TextAsset).text);
			GameConfiguration._gameType = GameType.Tutorial;
			// The steps follow classic turns: the opponent moves only after the player's turn.
			GameConfiguration._simultaneousTurns = false;
			MenuController.LoadScene(xmlDocument.DocumentElement);
		}
	}
}

/*
 * Open parses the chosen map's file text into an XML root, fills the players table from it and
 * shows the turns type and difficulty. The root is kept until OnStartGame. Then the table writes
 * the choices into its players node, WorldMapAdapter adapts it, the game type is stored and the
 * root goes to the loading modal. Turns type and difficulty live in GameConfiguration statics, so
 * they carry over between openings.
 */
using System;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

namespace MainMenu
{
	public class SetupScenarioPage : PageController
	{
		public PlayersTable _playersTable;
		public Text _rightText;
		public Text _turnsType;
		public Button _nextButton;
		public Transform _difficultyStars;
		public TimedHint _difficultyHint;
		private XmlNode _scenarioRootNode;
		private GameType _gameType;
		public override void Open(PageContent content)
		{
			base.Open(content);
			ScenarioContent scenarioContent = content as ScenarioContent;
			this._rightText.text = scenarioContent._name + ", " + scenarioContent._size;
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(scenarioContent._file);
			this._scenarioRootNode = xmlDocument.DocumentElement;
			this._gameType = scenarioContent._type;
			this._playersTable.LoadItems(this._scenarioRootNode, this._gameType);
			this.UpdateTurnsType();
			// No hint on opening; only user changes show the difficulty text.
			this.UpdateDifficulty(false);
		}
		public void UpdateTurnsType()
		{
			string text = Localization.Get("$GUI_TURNS_TYPE") + " ";
			text += Localization.Get(GameConfiguration._simultaneousTurns ? "$GUI_TURNS_TYPE_SIMULTANEOUS" : "$GUI_TURNS_TYPE_CLASSSIC");
			this._turnsType.text = text;
		}
		public void ToggleTurnsType()
		{
			GameConfiguration._simultaneousTurns = !GameConfiguration._simultaneousTurns;
			this.UpdateTurnsType();
		}
		public void UpdateDifficulty(bool showHint)
		{
			int difficulty = (int)GameConfiguration._difficulty;
			foreach (Transform star in this._difficultyStars)
			{
				// A star is lit when the difficulty is at least its index. For example, difficulty
				// 1 lights stars 0 and 1 and dims the rest to 0.2 alpha.
				bool lit = difficulty >= star.GetSiblingIndex();
				star.GetComponent<Image>().color = Config.Colors.Ivory * new Color(1f, 1f, 1f, (!lit) ? 0.2f : 1f);
			}
			if (showHint)
				this._difficultyHint.SetText(Localization.Get("$GUI_DIFFICULTY_" + GameConfiguration._difficulty.ToString().ToUpper()));
			// The hint sits over the current difficulty's star, so the difficulty must be a valid
			// star index.
			this._difficultyHint.transform.localPosition = this._difficultyStars.GetChild(difficulty).localPosition;
		}
		public void OnChangeDifficulty(int level)
		{
			// level is taken as the enum value directly, matching the star indices used above.
			GameConfiguration._difficulty = (GameDifficulty)level;
			this.UpdateDifficulty(true);
		}
		public override void Close()
		{
			this._playersTable.Clear();
			base.Close();
		}
		public void OnStartGame()
		{
			// The players element is looked up only among the root's direct children.
			this._playersTable.Adapt(this._scenarioRootNode.SelectSingleNode("players"));
			WorldMapAdapter.Adapt(this._scenarioRootNode);
			GameConfiguration._gameType = this._gameType;
			MenuController.LoadScene(this._scenarioRootNode);
			// Close runs after the root is handed off, and it clears the players table.
			base.Close();
		}
		private void Update()
		{
			// Multiplayer needs at least two humans before it can start; single player always can.
			int humanPlayersCount = this._playersTable.GetHumanPlayersCount();
			this._nextButton.interactable = (this._gameType == GameType.Singleplayer || humanPlayersCount >= 2);
		}
	}
}

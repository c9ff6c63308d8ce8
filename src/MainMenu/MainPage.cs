/*
 * On start, applies the stored language and opens the profile editor when no player name is
 * stored. Saving from that window stores the name and updates the label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MainMenu
{
	public class MainPage : CrossroadsPage
	{
		public Text _profileName;
		private void Start()
		{
			Localization.ChangeLanguage(GameConfiguration.GetLanguage());
			if (GameConfiguration.GetPlayerName() == string.Empty)
			{
				this.OnEditProfile();
			}
			// This runs right after the modal opens, so with no stored name the label is empty
			// until the window's callback sets it.
			this._profileName.text = GameConfiguration.GetPlayerName();
		}
		public void OnEditProfile()
		{
			Modals.Open(ProfileWindow.Create(GameConfiguration.GetPlayerName(), delegate(string name)
			{
				this.OnChangePlayerName(name);
			}));
		}
		public void OnChangePlayerName(string playerName)
		{
			GameConfiguration.SetPlayerProfile(playerName);
			this._profileName.text = playerName;
		}
	}
}

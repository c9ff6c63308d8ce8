/*
 * Clicking the row that is already selected loads that save through the page; any other row is
 * only selected.
 */
using UnityEngine;

namespace MainMenu
{
	public class LoadGameTable : SavedGamesTable
	{
		public LoadGamePage _loadGamePage;
		protected override void OnItemSelect(Transform selection)
		{
			if (this._selection == selection)
			{
				this._loadGamePage.OnClickNext();
			}
			else
			{
				base.OnItemSelect(selection);
			}
		}
	}
}

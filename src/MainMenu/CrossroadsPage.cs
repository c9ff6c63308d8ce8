/*
 * Holds target pages indexed by button position. A click switches the menu to the listed page,
 * skipping null entries. The name comes from localization, or from the page object's name when
 * _name is empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MainMenu
{
	public class CrossroadsPage : PageController
	{
		public List<PageController> _pages;
		public void OnClick(int index)
		{
			if (this._pages[index] != null)
			{
				this._menu.ChangePage(this._pages[index], null);
			}
		}
		public string GetPageName(int index)
		{
			if (this._pages[index] != null)
			{
				PageController page = this._pages[index];
				return (page._name != string.Empty) ? Localization.Get(page.GetName()) : page.gameObject.name;
			}
			return string.Empty;
		}
	}
}

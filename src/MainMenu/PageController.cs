/*
 * Menu page that shows its GameObject on open and hides it on close, sizes its RectTransform to
 * each new resolution, and handles back by returning to its parent page or offering to quit.
 */
using UnityEngine;

namespace MainMenu
{
	public class PageController : MonoBehaviour, IResolutionHandler
	{
		public MenuController _menu;

		public PageController _parentPage;

		public string _name;

		public int _level;

		public virtual string GetName() => _name;

		public virtual void OnClickBack() {
			// A page with no parent counts as top level, so back asks the player before quitting
			// instead of navigating.
			if (_parentPage) {
				_menu.ChangePage(_parentPage);
			} else {
				Modals.Open(YesNoWindow.Create(Localization.Get("$GUI_QUIT_GAME_QUESTION"), delegate {
					UnityEngine.Application.Quit();
				}, null, Localization.Get("$GUI_QUIT_GAME"), true));
			}
		}

		public virtual void Open(PageContent content) {
			gameObject.SetActive(true);
		}

		public virtual void Close() {
			gameObject.SetActive(false);
		}

		public virtual void OnChangeResolution(UnityEngine.Vector2 resolution) {
			GetComponent<RectTransform>().sizeDelta = resolution;
		}
	}
}

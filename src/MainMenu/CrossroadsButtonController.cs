/*
 * Labels and wires a menu button by its position among its siblings. Sibling index N shows the
 * name of the CrossroadsPage's Nth page, and a click opens that page. The label is read again on
 * each localization change, and the index is read again on each click.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MainMenu
{
	public class CrossroadsButtonController : MonoBehaviour, ILocalizedObject
	{
		public CrossroadsPage _page;
		private UnityEngine.Events.UnityAction _listener;
		protected void Awake()
		{
			Text label = transform.Find("Text").GetComponent<Text>();
			label.text = this._page.GetPageName(transform.GetSiblingIndex());
			this._listener = new UnityEngine.Events.UnityAction(this.OnClick);
			Button button = GetComponent<Button>();
			button.onClick.AddListener(this._listener);
		}
		public void OnClick()
		{
			this._page.OnClick(transform.GetSiblingIndex());
		}
		public void OnLocalizationChange()
		{
			Text label = transform.Find("Text").GetComponent<Text>();
			label.text = this._page.GetPageName(transform.GetSiblingIndex());
		}
	}
}

/*
 * Builds a UI Text's string from a localization key with a fixed prefix and suffix, then applies a
 * capitalization style. Start caches the Text and fills it once, and later calls to
 * OnLocalizationChange refill it. Before Start has run, OnLocalizationChange does nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour, ILocalizedObject
{
	public enum Capitals
	{
		NONE,
		ALL_LOWER,
		ALL_UPPER,
		FIRST_UPPER
	}
	public string _key;
	public string _prefix;
	public string _suffix;
	public LocalizedText.Capitals _style;
	private Text _text;
	private void Start()
	{
		this._text = GetComponent<Text>();
		this.OnLocalizationChange();
	}
	public void OnLocalizationChange()
	{
		if (this._text == null)
		{
			return;
		}
		// Prefix and suffix are joined before casing, so ALL_UPPER also uppercases them.
		string text = this._prefix + Localization.Get(this._key) + this._suffix;
		if (this._style == LocalizedText.Capitals.ALL_LOWER)
		{
			text = text.ToLower();
		}
		else if (this._style == LocalizedText.Capitals.ALL_UPPER)
		{
			text = text.ToUpper();
		}
		else if (this._style == LocalizedText.Capitals.FIRST_UPPER)
		{
			text = UnityHelper.MakeUpperFirstChar(text);
		}
		this._text.text = text;
	}
}

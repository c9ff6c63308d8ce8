/*
 * Swaps an Image's sprite for the one at "gui/labels/localized/<key>_<language>", both on Awake
 * and whenever Localization.ChangeLanguage notifies it.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedImage : MonoBehaviour, ILocalizedObject {

    public string _key;    
    private Image _image;

	void Awake () {
        _image = GetComponent<Image>();
        OnLocalizationChange();
	}

    public void OnLocalizationChange()
    {
        // Without an Image component, the object does nothing.
        if (_image == null) return;

        Language language = Localization.GetLanguage();

        _image.sprite = UnityHelper.LoadSprite("gui/labels/localized/" + _key + "_" + language.ToString());
    }
}

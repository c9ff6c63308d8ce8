/*
 * Reward notices for picking up a treasure or a scroll. Each puts an item view inside the window's
 * image and sets its own texts and callback, and both play the event sound on open.
 */
using UnityEngine;
using UnityEngine.UI;
using Modal;

public class ResourceWindow : TextWindow {
    public Text _secondaryText;
    public Image _image;

    public ResourceWindow() {
    }

    protected override AudioSound GetOpenSound() {
        return AudioSound.ModalEvent;
    }

    public static ResourceWindow CreateTreasure(int gold, Artifact artifact, Callback callback = null) {
        var modal = CreateModal<ResourceWindow>("resourceTreasureWindowPrefab");
        modal._mainText.text = Localization.Get("$GUI_MODAL_RESOURCE_WOODEN_TREASURE");
        // The main text holds the gold amount, and the artifact is shown as an item inside the
        // image.
        modal._text.text = gold.ToString();
        ArtifactItem.Create(modal._image.transform, artifact, 0, null);
        modal._callbacks.Add(callback);
        return modal;
    }

    public static ResourceWindow CreateScroll(MagicAbility spell, Callback callback) {
        var modal = CreateModal<ResourceWindow>("resourceScrollWindowPrefab");
        modal._mainText.text = Localization.Get("$GUI_MODAL_RESOURCE_SCROLLS");
        modal._text.text = spell.GetLocalizedName();
        // The secondary text names the spell's type under its name.
        modal._secondaryText.text = spell.GetSpellType();
        modal._callbacks.Add(callback);
        // The spell item goes inside the image, just as the artifact does for treasure.
        SpellItem.Create(modal._image.transform, spell);
        return modal;
    }
}

/*
 * Builds the level-up notice for a hero: a portrait, stat gains and any newly gained passive
 * abilities. The stat rows and the ability section hide themselves when there is nothing to show.
 * Opening it plays the level-up sound.
 */
using UnityEngine;
using UnityEngine.UI;
using Modal;

public class LevelUpWindow : CallbackWindow {
    public Image _image;
    public Text _lives;
    public Text _attack;
    public Text _defense;
    public Text _magicResist;
    public GameObject _abilityFolder;
    public Text _abilityName;
    public Text _abilityType;
    public Transform _abilitySlot;

    public LevelUpWindow() {
    }

    public override void Open() {
        base.Open();
        AudioManager.Play(AudioSound.LevelUp, null);
    }

    /// <summary>
    /// Writes "+value" and shows the row only for positive gains; the row is the text's parent
    /// object.
    /// </summary>
    private void SetValue(Text text, int value) {
        text.text = "+" + value.ToString();
        text.transform.parent.gameObject.SetActive(value > 0);
    }

    public static LevelUpWindow Create(HeroStats hero, LevelBonus bonus) {
        var modal = CreateModal<LevelUpWindow>("levelUpWindowPrefab");
        modal._mainText.text = Localization.Get("$GUI_MODAL_HERO_LEVEL_UP", hero);
        // The portrait is looked up by the hero's name, and the image is resized to the sprite's
        // native size only if one was found.
        modal._image.sprite = Resources.Load("images/units/" + hero.Name, typeof(Sprite)) as Sprite;
        if (modal._image.sprite) {
            modal._image.transform.GetComponent<RectTransform>().sizeDelta = modal._image.sprite.rect.size;
        }
        modal.SetValue(modal._lives, bonus.Lives);
        // One attack row covers both kinds of attack and shows whichever bonus is larger.
        modal.SetValue(modal._attack, Mathf.Max(bonus.MeeleAttack, bonus.RangedAttack));
        modal.SetValue(modal._defense, bonus.Defense);
        // The resistance is a fraction shown as whole percent, truncated: 0.155 becomes 15.
        modal.SetValue(modal._magicResist, (int)(100 * bonus.MagicResist));

        bool hasPassives = false;
        // Each passive adds its own item to the slot, but the name and type labels are overwritten
        // each time, so they describe the last passive.
        foreach(var passive in bonus.GetPassives()) { 
            modal._abilityName.text = passive.GetLocalizedName();
            modal._abilityType.text = Localization.Get("$GUI_MODAL_HERO_LEVEL_UP_NEW_PASSIVE");
            Modal.AbilityItem.Create(modal._abilitySlot, passive, 0);
            hasPassives = true;
        }
        // The ability section stays hidden when the bonus grants no passives.
        modal._abilityFolder.SetActive(hasPassives);

        return modal;
    }
}

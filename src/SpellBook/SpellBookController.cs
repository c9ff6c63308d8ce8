/*
 * Battle spell book panel that pages through the current player's spells, eight per page, and
 * hands the chosen spell to the GUI as the ability to use. Awake builds one hidden SpellItem for
 * every spell in the magic circle list from ConfigStatsProvider. ShowSpells then switches on only
 * the items whose name matches a spell the player owns on the requested page. Show opens the book
 * only when the battle allows casting. A pick from a SpellItem callback or a SpellItemController
 * goes through SelectSpell, which selects the ability and closes the book.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpellBookController : PanelController
{
    Transform _spells;
    GameObject _nextPage;
    GameObject _prevPage;
    int _currentPage;

    const int SpellsPerPage = 8;

    /// <summary>
    /// Requires the children "book", "book/items", "book/prevPage" and "book/nextPage".
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        Transform book = transform.Find("book");
        _spells = book.Find("items");
        _prevPage = book.Find("prevPage").gameObject;
        _nextPage = book.Find("nextPage").gameObject;

        var spells = ConfigStatsProvider.GetSpellList(MagicAbility.Circle.Magic, 0);
        foreach (MagicAbility spell in spells) {
            // Each item calls SelectSpell with its own spell when it is chosen and not disabled.
            SpellBook.SpellItem item = SpellBook.SpellItem.Create(spell, _spells, (MagicAbility ability) => {
                SelectSpell(ability);
            });
            item.gameObject.SetActive(false);
        }
    }

    public override void Show()
    {
        var player = _gui.CurrentPlayer();

        // The GUI is expected to be a BattleUIController here. When the player cannot cast, the
        // book stays closed and nothing else changes.
        var battle = _gui as BattleUIController;
        if (!battle.CanCast(player))
            return;

        base.Show();

        // Clears the selected unit and the ability target before listing spells, so no earlier
        // selection stays active while a spell is picked.
        _gui.SelectUnit(null, false);
        _gui.SelectAbilityTarget(null);

        ShowSpells(0);
    }

    public void SelectSpell(MagicAbility spell)
    {
        _gui.OnSelectAbility(spell, null);
        Hide();
    }

    /// <summary>
    /// Page numbers are not clamped here; the next and previous buttons are shown only when
    /// ShowSpells finds such a page.
    /// </summary>
    public void ShowNextPage()
    {
        ShowSpells(_currentPage + 1);
    }

    public void ShowPrevPage()
    {
        ShowSpells(_currentPage - 1);
    }

    void ShowSpells(int page)
    {
        var player = _gui.CurrentPlayer();
        var spells = player.GetSpells();

        foreach (Transform item in _spells)
            item.gameObject.SetActive(false);

        // Page 1 covers player spell indices 8 to 15; the loop stops early at the end of the list.
        int start = page * SpellsPerPage;
        int end = start + SpellsPerPage;
        for (int index = start; index < end; index ++) {
            if (index >= spells.Count)
                break;

            MagicAbility spell = spells[index];

            // Items are matched by Name, so they appear in the container's child order, which is
            // the config list order, not the player's order. A player spell absent from that list
            // shows nothing.
            foreach (Transform item in _spells) {
                SpellBook.SpellItem spellItem = item.GetComponent<SpellBook.SpellItem>();
                if (spellItem._spell.Name != spell.Name)
                    continue;
                spellItem.gameObject.SetActive(true);
                // Castability is rechecked on every page turn, greying out spells the player
                // cannot cast right now.
                spellItem.Activate(spellItem._spell.CanCast(player, null));
            }
        }

        // Toggling the container off and on makes Unity run OnDisable and OnEnable on it again
        // after the set of active items has changed.
        _spells.gameObject.SetActive(false);
        _spells.gameObject.SetActive(true);

        _prevPage.SetActive(page > 0);
        // With 10 spells, page 0 ends at 8, so next is shown; page 1 ends at 16, so next is
        // hidden.
        _nextPage.SetActive(end < spells.Count);

        _currentPage = page;
    }
}

namespace SpellBook
{
    /// <summary>
    /// A spell entry in the book showing icon, localized name, mana cost and type. A click is
    /// reported to the callback given to Create unless Activate has marked the entry disabled.
    /// </summary>
    public class SpellItem : MonoBehaviour
    {
        public delegate void OnSelectCallback(MagicAbility ability);

        public Image _icon;
        public Text _name;
        public Text _manaCost;
        public Text _type;
        public MagicAbility _spell;

        bool _disabled;

        OnSelectCallback _selectCallback;

        public static SpellItem Create(MagicAbility spell, Transform parent, OnSelectCallback onSelectCallback)
        {
            GameObject gameObject = UnityHelper.CreatePrefab("gui/spellBook/spellItemPrefab", parent, null);
            gameObject.transform.localScale = Vector3.one;

            SpellItem item = gameObject.GetComponent<SpellItem>();
            item._icon.sprite = Resources.Load("icons/spells/" + spell.Name, typeof(Sprite)) as Sprite;

            // Copies the material so the _progress value that greys this icon does not change
            // other items sharing the prefab's material.
            item._icon.material = new Material(item._icon.material);
            item._icon.material.SetFloat("_progress", 0.0f);

            item._name.text = spell.GetLocalizedName();
            item._manaCost.text = spell.ManaCost.ToString();
            item._type.text = spell.GetSpellType();

            item._spell = spell;
            item._selectCallback = onSelectCallback;

            return item;
        }

        public void OnShowInfo()
        {
            // Opens the spell hint 300 units right of and 50 below the item's centre on the
            // canvas.
            Vector2 position = Modal.HintableItem.GetPositionOnCanvas(transform, new Vector2(0.5f, 0.5f))
                + new Vector2(300.0f, -50.0f);

            Modals.Open(Modal.SpellHint.Create(_spell, _icon.sprite, position));
        }

        public void OnSelect()
        {
            if (!_disabled && _selectCallback != null)
                _selectCallback(_spell);
        }

        public void Activate(bool active)
        {
            // Inactive items get _progress 0.8 in the shader and ignore OnSelect; active items get
            // 0.
            _icon.material.SetFloat("_progress", active ? 0.0f : 0.8f);
            _disabled = !active;
        }
    }

    /// <summary>
    /// A fixed spell slot bound to a SpellBookController. Set fills or blanks the slot and leaves
    /// it inactive, so Activate must follow before OnSelect can pass the spell to the book.
    /// </summary>
    public class SpellItemController : MonoBehaviour
    {
        public SpellBookController _parent;

        MagicAbility _spell;

        public Text _title;
        public Image _background;
        public Image _icon;
        public Text _mana;
        public Text _level;

        bool _isActive;

        public MagicAbility GetSpell()
        {
            return _spell;
        }

        public void Set(MagicAbility spell)
        {
            _spell = spell;
            // A null spell hides the title, mana, icon and level, leaving an empty slot.
            bool enabled = _spell != null;
            if (enabled) {
                _icon.sprite = Resources.Load("icons/spells/" + spell.Name, typeof(Sprite)) as Sprite;
                _title.text = spell.Name;
                _mana.text = spell.ManaCost.ToString();
                _level.text = spell.Level.ToString() + ".";
            }

            _title.gameObject.SetActive(enabled);
            _mana.gameObject.SetActive(enabled);
            _icon.gameObject.SetActive(enabled);
            _level.gameObject.SetActive(enabled);

            _isActive = false;
        }

        public void Activate(PlayerController player)
        {
            // Active only when a spell is set and the player can cast it now; inactive icons are
            // tinted gray.
            _isActive = _spell != null && _spell.CanCast(player, null);
            Color color = _isActive ? Color.white : Color.gray;
            _icon.color = color;
        }

        public void OnSelect()
        {
            if (_isActive)
                _parent.SelectSpell(_spell);
        }
    }
}

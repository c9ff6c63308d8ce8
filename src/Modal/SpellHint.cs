/*
 * A hint for a spell, which also shows its mana cost.
 */
using UnityEngine;
using UnityEngine.UI;
using Modal;

namespace Modal {
    public class SpellHint : HintModal {
        public Text _mana;

        public SpellHint() {
        }

        public static SpellHint Create(MagicAbility spell, Sprite sprite, Vector2 position) {
            // The spell prefab must carry a SpellHint component; otherwise the cast gives null and
            // the next line throws.
            var hint = HintModal.Create("spellHintPrefab", spell.GetLocalizedName(), spell.GetLocalizedInfo(), sprite, position) as SpellHint;
            hint._mana.text = spell.ManaCost.ToString();
            return hint;
        }
    }
}

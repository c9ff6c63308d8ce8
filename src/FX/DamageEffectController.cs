/*
 * Shows floating damage numbers above a battle unit. One sprite per digit is spaced around the
 * centre, and a second row appears when lives were lost. The row shows a marker child followed by
 * the lost lives in a purple tint. The effect schedules its own destroy right after it is built.
 */
using UnityEngine;

using Color = UnityEngine.Color;

namespace FX {
    public class DamageEffectController : Effect {
        public Transform _lives;
        public Transform _deaths;

        static private Color DeathColor {
            get { return new Color(120.0f / 255, 50.0f / 255f, 120.0f / 255f); }
        }

        /// <summary>
        /// The material is copied so that setting the colour affects only this digit's renderer.
        /// </summary>
        private static void CreateNumber(Transform parent, char value, float position, Color color) {
            GameObject numberGo = UnityHelper.CreatePrefab("fx/damage/numberPrefab", parent);
            numberGo.transform.localPosition = new Vector3(position, 0, 0);
            SpriteRenderer numberSpriteRenderer = numberGo.GetComponent<SpriteRenderer>();
            numberSpriteRenderer.sprite = Resources.Load("icons/numbers/" + value, typeof(Sprite)) as Sprite;
            numberSpriteRenderer.material = new Material(numberSpriteRenderer.material);
            numberSpriteRenderer.material.SetColor("_redColor", color);
        }
        
        public static Effect Create(BattleUnitController unit, int damage, int lives, Color color) {
            DamageEffectController damageEffect = Effect.Create(unit, "damage", "effect") as DamageEffectController;
            damageEffect.transform.localPosition += new Vector3(0, 1, 0);

            // Nasetim velikosti cisla
            damage = Mathf.Abs(damage);
            string damageStr = damage.ToString();
            int length = damageStr.Length;
            // For damage 123, offset 0.3 puts the digits at -0.3, 0 and 0.3. Damage 11 uses 0.2,
            // giving -0.1 and 0.1.
            float offset = damage == 11 ? 0.2f : 0.3f;
            float position = -((length - 1) * offset) * 0.5f;
            for (int i = 0; i < damageStr.Length; i++) {
                CreateNumber(damageEffect._lives, damageStr[i], position, color);
                position += offset;
            }

            // Zda se vyvola efekt umrti a v presne rovnaky okamzik se pusti efekt pokryvajici damage
            damageEffect._deaths.gameObject.SetActive(lives > 0);
            if (lives > 0) {
                /// Nasetim velikosti cisla
                damageStr = lives.ToString();
                // The extra slot is for the marker child. With lives 5 and offset 0.3, the marker
                // sits at -0.2 and the digit at 0.15.
                length = damageStr.Length + 1;
                // This row reuses the spacing chosen for the damage row.
                position = -((length - 1) * offset) * 0.5f;
                for (int i = 0; i < length; i++) {
                    if (i == 0) {
                        damageEffect._deaths.GetChild(0).localPosition = new Vector3(position - 0.05f, 0, 0);
                    } else {
                        CreateNumber(damageEffect._deaths, damageStr[i - 1], position, DeathColor);
                    }
                    position += offset;
                }
            }

            damageEffect.Destroy();
            return damageEffect;
        }
    }
}

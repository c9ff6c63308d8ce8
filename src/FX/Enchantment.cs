/*
 * Effects of the "enchantment" prefab type, with empty hooks for when the unit starts and stops
 * moving.
 */
namespace FX {
	public class Enchantment : Effect {
		public static Enchantment Create(MovingUnitController unit, string name) {
			// The as-cast yields null if the prefab's effect is not an Enchantment.
			return Effect.Create(unit, name, "enchantment") as Enchantment;
		}

        public virtual void OnStartMoving() {}
        public virtual void OnEndMoving() {}
	}
}

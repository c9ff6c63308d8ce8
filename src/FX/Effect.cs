/*
 * Base for visual effects attached to a moving unit. Create loads "fx/{name}/{type}Prefab" under
 * the unit, binds the unit, and calls OnCreate. Destroy removes the object after _destroyDelay
 * seconds.
 */
using UnityEngine;

namespace FX {
	public class Effect : SimpleEffect {
		protected MovingUnitController _parent;
        public float _destroyDelay;
        
		public static Effect Create(MovingUnitController unit, string name, string type) {
			// For example, name "damage" and type "effect" load "fx/damage/effectPrefab".
			GameObject effectPrefab = UnityHelper.CreatePrefab("fx/" + name + "/" + type + "Prefab", unit.transform);
            effectPrefab.transform.localPosition = Vector3.zero;
			Effect effect = effectPrefab.GetComponent<Effect>();
            if (effect != null) {
				effect._parent = unit;
                effect.OnCreate();
			} else {
                effectPrefab.AddComponent<SimpleEffect>();
            }
            return effect;
		}

		public static Effect Create(MovingUnitController unit, string name) {
			return Create(unit, name, "effect");
		}

        public virtual void OnCreate() {}

        public virtual void Destroy() {
            Destroy(gameObject, _destroyDelay);
        }
	}
}

/*
 * Gives effect objects a public OnEvent(string) method that does nothing.
 */
using UnityEngine;

namespace FX {
    public class SimpleEffect : MonoBehaviour {
        #region EVENT CODE

        public void OnEvent(string name) {
        }

        #endregion
    }
}

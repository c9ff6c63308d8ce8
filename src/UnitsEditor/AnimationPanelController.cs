/*
 * Connects the selected unit to the animation controls and clip dropdown, and saves edited events
 * into the current faction's config file.
 */
using System.Xml;
using UnitsEditor;
using UnityEngine;

namespace UnitsEditor
{
    public class AnimationPanelController : MonoBehaviour
    {
        public EditorController _editor;
        public AnimationControls _controls;
        public AnimationDropdown _dropdown;

        private Animator _animator;

        public void SelectUnit(GameObject unit, XmlNode node)
        {
            _animator = unit.GetComponent<Animator>();
            _controls.SelectUnit(node);
            _dropdown.SetAnimations(_animator);
        }

        public void SelectAnimation(AnimationClip clip)
        {
            _controls.SelectAnimation(_animator, clip);
        }

        public void OnSaveAnimation()
        {
            // Before any unit is selected there are no events or config to save.
            if (_animator == null)
            {
                return;
            }
            // Events are written into the XML node first, then the document is saved to disk.
            _controls.SaveEvents();
            _editor.SaveConfig();
        }
    }
}

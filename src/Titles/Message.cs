/*
 * A message object that shows text, moves the camera to an event location when clicked if one was
 * given, and destroys itself once its animation reaches the End state.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Titles
{
    public class Message : MonoBehaviour, IPointerClickHandler, IEventSystemHandler
    {
        public Text _text;

        private Transform _eventLocation;

        private Animator _animator;

        public bool _hasSound = true;

        private void OnEnable()
        {
        }

        public virtual void Load(string text, PlayerController player, Transform eventLocation)
        {
            _text.text = text;
            _eventLocation = eventLocation;
            // The animator is only fetched here, so Update depends on Load having run first.
            _animator = GetComponent<Animator>();
            if (_eventLocation)
            {
                Text label = gameObject.GetComponent<Text>();
                label.raycastTarget = eventLocation != null;
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (_eventLocation != null)
            {
                CameraController.GetCamera().Move(_eventLocation.position);
            }
        }

        public void Update()
        {
            // Only layer 0 is checked, and the object is removed on the first frame its state is
            // End.
            if (_animator.GetCurrentAnimatorStateInfo(0).IsName("End"))
            {
                Destroy(gameObject);
            }
        }
    }
}

/*
 * Timeline events snapped to 30 fps frames. The base type only stores a position, with no-op
 * hooks; SoundEvent plays its clip through an AudioSource it finds with Prepare.
 */
using UnityEngine;

namespace UnitsEditor
{
    public class IAnimationEvent
    {
        private float _position;
        private float _frameLength = 1f/30f;

        public IAnimationEvent(float position)
        {
            SetPosition(position);
        }

        public float GetPosition()
        {
            return _position;
        }
        public void SetPosition(float position)
        {
            // Adding half a frame before truncating rounds to the nearest frame: 0.04 s gives 1.7,
            // which truncates to frame 1, or 1/30 s.
            _position = ((int)((position + _frameLength * 0.5f) / _frameLength)) * _frameLength;
        }

        public virtual float GetLength()
        {
            return 0f;
        }

        public virtual void Prepare(GameObject obj)
        {
            
        }
        public virtual void Invoke()
        {

        }
        public virtual void Stop()
        {

        }
    }

    public class SoundEvent : IAnimationEvent
    {
        private AudioSource _source;

        public AudioClip _clip;
        public SoundEvent(AudioClip clip, float position) : base(position)
        {
            this._clip = clip;
        }

        public override float GetLength()
        {
            return _clip.length;
        }

        public override void Prepare(GameObject obj)
        {
            _source = obj.gameObject.GetComponent<AudioSource>();
        }

        public override void Invoke()
        {
            // Invoke and Stop do nothing until Prepare has found an AudioSource.
            if (_source)
            {
                _source.Play();
            }
        }

        public override void Stop()
        {
            if (_source && _source.isPlaying)
            {
                _source.Stop();
            }
        }

        public void UpdateSource()
        {
            // Requires Prepare to have run, because _source is only set there.
            _source.clip = _clip;
        }
    }
}

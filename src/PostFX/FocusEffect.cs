using UnityEngine;

namespace PostFX
{
    /// <summary>
    /// Darkens the screen around a circle in its centre, where the tutorial brings its target.
    /// </summary>
    public class FocusEffect : Effect
    {
        float _fromRadius;
        float _radius;
        float _changeTime;

        public static Effect Create(GameObject parent)
        {
            FocusEffect effect = parent.AddComponent<FocusEffect>();
            effect._material = Resources.Load("postFx/focusMaterial") as Material;
            effect._priority = 2;
            effect._interval = 0.3f;
            return effect;
        }

        float GetRadius()
        {
            return Mathf.Lerp(_fromRadius, _radius, Mathf.SmoothStep(0f, 1f, (Time.time - _changeTime) / _interval));
        }

        /// <summary>
        /// Eases the circle to the new radius: 0 hides it, 1 shows it.
        /// </summary>
        public void ChangeRadius(float radius)
        {
            _fromRadius = GetRadius();
            _radius = radius;
            _changeTime = Time.time;
        }

        // called by camera to apply image effect
        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            _material.SetFloat("_progress", GetProgress());
            _material.SetFloat("_radius", GetRadius());
            Graphics.Blit(source, destination, _material);
        }
    }
}

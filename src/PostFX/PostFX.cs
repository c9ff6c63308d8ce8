/*
 * Screen effects attached to a camera object that fade in over _interval seconds and fade out the
 * same way before removing themselves. Effect supplies the eased progress; BlurEffect blurs the
 * first frame it sees once at quarter resolution and blends the live image toward that blurred
 * copy by the progress.
 */
using UnityEngine;

namespace PostFX
{
    public class Effect : MonoBehaviour
    {
        float _startTime;
        bool _inverse = false;
        protected Material _material;
        protected int _priority;
        protected float _interval = 1f;

        public void Awake()
        {
            _startTime = Time.time;
        }

        /// <summary>
        /// Eased 0 to 1 over _interval: with 0.15 s, at 0.075 s the clamped ratio 0.5 stays 0.5
        /// after SmoothStep. After Destroy the value runs from 1 back to 0.
        /// </summary>
        protected float GetProgress()
        {
            float linear = Mathf.SmoothStep(0f, 1f, Mathf.Min(1f, ((Time.time - _startTime) / _interval)));
            return _inverse ? 1f - linear : linear;
        }

        /// <summary>
        /// Restarts the clock in reverse and removes the component once the fade-out interval has
        /// passed.
        /// </summary>
        public virtual void Destroy()
        {
            _startTime = Time.time;
            _inverse = true;
            Destroy( this, _interval );
        }
    }

    public class BlurEffect : Effect
    {
        RenderTexture _blurTexture;
        Material _blurMaterial;

        public static Effect Create(GameObject parent)
        {
            BlurEffect effect = parent.AddComponent<BlurEffect>();
            effect._material = Resources.Load("postFx/blendMaterial") as Material;
            effect._blurMaterial = Resources.Load("postFx/blurMaterial") as Material;
            effect._priority = 1;
            effect._interval = 0.15f;
            return effect;
        }

        // called by camera to apply image effect
        void OnRenderImage (RenderTexture source, RenderTexture destination) {
            // create computation textures
            if ( _blurTexture == null )
            {
                // Built once with two blur passes at a quarter of the screen size, the
                // intermediate texture returned at once; later frames reuse this copy, so the blur
                // shows the scene as it was when the effect began.
                RenderTexture tmpBlurTexture = RenderTexture.GetTemporary(source.width/4, source.height/4);
                Graphics.Blit(source, tmpBlurTexture, _blurMaterial);
                _blurTexture = RenderTexture.GetTemporary(source.width/4, source.height/4);
                Graphics.Blit(tmpBlurTexture, _blurTexture, _blurMaterial);
                RenderTexture.ReleaseTemporary(tmpBlurTexture);
            }

            _material.SetFloat( "_progress", GetProgress() );
            _material.SetTexture("_BlurTex", _blurTexture);

            // perform screen render using material
            Graphics.Blit(source, destination, _material);
        }

        public void OnDestroy() {
            // The cached blur texture came from GetTemporary and is returned to the pool here.
            if (_blurTexture != null) {
                RenderTexture.ReleaseTemporary(_blurTexture);
            }
        }
    }
}

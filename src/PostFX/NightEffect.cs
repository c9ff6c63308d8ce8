using UnityEngine;

namespace PostFX
{
    /// <summary>
    /// Tints the screen for the night; it fades in over _interval seconds and out again on Destroy.
    /// </summary>
    public class NightEffect : Effect
    {
        public static Effect Create(GameObject parent)
        {
            NightEffect effect = parent.AddComponent<NightEffect>();
            effect._material = Resources.Load<Material>("postFx/nightMaterial");
            return effect;
        }

        // called by camera to apply image effect
        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            _material.SetFloat("_progress", GetProgress());
            Graphics.Blit(source, destination, _material);
        }
    }
}

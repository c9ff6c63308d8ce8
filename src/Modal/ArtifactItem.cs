/*
 * Spawns an artifact icon from a prefab, loading its sprite by the artifact name with spaces
 * removed, and opens a hint modal for it on click.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Modal
{
    public class ArtifactItem : HintableItem
    {
        Artifact _artifact;
        Image _image;
        int _price;
        protected Callback _buyCallback;

        public static ArtifactItem Create(Transform slot, Artifact artifact, int price = 0, Callback clickCallback = null)
        {
            ArtifactItem item = UnityHelper.CreatePrefab("gui/modals/artifactItemPrefab", slot).GetComponent<ArtifactItem>();
            item._artifact = artifact;
            item._buyCallback = clickCallback;
            // A price of zero or below falls back to the artifact's own price, so the default of 0
            // gives artifact.GetPrice().
            item._price = price > 0 ? price : artifact.GetPrice();

            item._image = item.GetComponent<Image>();
            item._image.sprite = Resources.Load("icons/artifacts/" + artifact.Name.Replace(" ", string.Empty), typeof(Sprite)) as Sprite;
            return item;
        }

        public void OnClick()
        {
            // With a buy callback, the click opens a buyable modal that carries the price and
            // callback instead of a positioned hint.
            if (_buyCallback != null)
            {
                Modals.Open(BuyableHintModal.CreateArtifact(_artifact, _image.sprite, _price, _buyCallback));
            }
            else
            {
                Vector2 position = GetPositionOnCanvas(transform, new Vector2(0.5f, 0.5f));
                Modals.Open(HintModal.CreateArtifact(_artifact, _image.sprite, position));
            }
        }
    }
}

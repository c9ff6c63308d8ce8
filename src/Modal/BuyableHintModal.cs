/*
 * Artifact hint with a buy button. CreateArtifact builds the hint from the "artifactBuyPrefab"
 * prefab with the artifact's localized name and info, shows the price and keeps the callback.
 * OnBuy runs that callback if one is set and closes the hint either way.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Modal
{
    //
    // Хинт для артефакта с кнопкой "купить"
    //
    public class BuyableHintModal : HintModal
    {
        public static BuyableHintModal CreateArtifact(Artifact artifact, Sprite sprite, int price, Callback callback)
        {
            var hintModal = HintModal.Create("artifactBuyPrefab", artifact.GetLocalizedName(), artifact.GetLocalizedInfo(), sprite, Vector2.zero) as BuyableHintModal;
            hintModal._callback = callback;
            hintModal._price.text = price.ToString();
            return hintModal;
        }


        public void OnBuy()
        {
            if (_callback != null)
                _callback();
            Close();
        }


        public Text _price;

        public Callback _callback;
    }
}

using UnityEngine;

/// <summary>
/// A banner in the town owner's colours, set on a hex of the battle map among its environment.
/// </summary>
public class BannerController : MonoBehaviour
{
    public SpriteRenderer _faction;
    public MeshRenderer _cloth;

    public static BannerController Create(Faction faction, Color color, HexagonController hex)
    {
        GameObject obj = UnityHelper.CreatePrefab("battleMap/fortification/bannerPrefab", hex.GetEnvironment());
        obj.transform.position = hex.GetPosition();
        BannerController banner = obj.GetComponent<BannerController>();
        banner._faction.sprite = UnityHelper.LoadSprite("icons/factions/" + faction.GetName());
        banner._cloth.material.color = color;
        return banner;
    }
}

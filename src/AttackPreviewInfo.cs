using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown over the enemy the selected unit targets: the attacks it has left, the damage of each and
/// the icon of its attack type ("meele" or "ranged").
/// </summary>
public class AttackPreviewInfo : MonoBehaviour
{
    public Text _attacks;
    public Text _damage;
    public Image _icon;

    public void Show(BattleUnitController defender, int attacks, int damage, string attackType)
    {
        gameObject.SetActive(true);
        transform.position = Camera.main.WorldToScreenPoint(defender.transform.position);
        _attacks.text = "x" + attacks;
        _damage.text = damage.ToString();
        _icon.sprite = UnityHelper.LoadSprite("icons/other/attack_" + attackType);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}

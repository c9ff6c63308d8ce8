/*
 * Places a wooden pin prefab showing a number. Create puts it 0.1 above the given world position
 * and loads the sprite "icons/numbers_roman/<value>", so value 3 loads "icons/numbers_roman/3".
 */
using UnityEngine;

public class WoodenPinController : MonoBehaviour
{
    public SpriteRenderer _sprite;

    public static WoodenPinController Create(Transform parent, Vector3 position, int value)
    {
        GameObject gameObject = UnityHelper.CreatePrefab("path/woodenPinPrefab", parent, null);
        gameObject.transform.position = position + new Vector3(0.0f, 0.1f, 0.0f);

        WoodenPinController controller = gameObject.GetComponent<WoodenPinController>();
        controller._sprite.sprite = Resources.Load("icons/numbers_roman/" + value.ToString(), typeof(Sprite)) as Sprite;

        return controller;
    }
}

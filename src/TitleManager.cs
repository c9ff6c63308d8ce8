/*
 * Keeps one static manager, the one most recently enabled, and spawns message objects from its
 * prefab as its children. Callers use the static methods, so nothing is shown while no manager has
 * been enabled.
 */
using UnityEngine;

public class TitleManager : MonoBehaviour
{
    private static TitleManager _instance;

    public GameObject _messagePrefab;

    protected static TitleManager GetInstance()
    {
        return _instance;
    }

    private static void SetInstance(TitleManager instance)
    {
        _instance = instance;
    }

    public void OnEnable()
    {
        SetInstance(this);
    }

    public static void CreateMessage(string text, PlayerController player = null, Transform parent = null)
    {
        TitleManager instance = GetInstance();
        if (instance == null)
        {
            return;
        }
        // Each message is instantiated under the manager, with its position and scale reset before
        // Load fills it.
        GameObject messageObject = UnityHelper.CreatePrefab(instance._messagePrefab, instance.transform, null);
        messageObject.transform.localPosition = Vector3.zero;
        messageObject.transform.localScale = Vector3.one;
        Titles.Message message = messageObject.GetComponent<Titles.Message>();
        message.Load(text, player, parent);
    }

    public static void Clear()
    {
        TitleManager instance = GetInstance();
        UnityHelper.DestroyChildren(instance.transform);
    }
}

/*
 * Marks the button on the same object as restricted while the configured game type is Tutorial;
 * this is checked once, in Awake.
 */
using UnityEngine;

public class RequirementNotTutorial : MonoBehaviour
{
    void Awake()
    {
        ExtendedButton button = GetComponent<ExtendedButton>();
        if (GameConfiguration._gameType == GameType.Tutorial)
            button.SetRestriction(ExtendedButton.Restriction.Tutorial);
    }
}

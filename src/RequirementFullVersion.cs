/*
 * Marks the button on the same object as restricted to the full version when the build's game
 * version is not Full; this is checked once, in Awake.
 */
using UnityEngine;

public class RequirementFullVersion : MonoBehaviour
{
    void Awake()
    {
        ExtendedButton button = GetComponent<ExtendedButton>();
        if (BuildConfiguration._gameVersion != GameVersion.Full)
            button.SetRestriction(ExtendedButton.Restriction.DemoVersion);
    }
}

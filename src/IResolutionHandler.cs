/*
 * A callback contract that is notified with the new resolution as a Unity Vector2.
 */
using UnityEngine;

public interface IResolutionHandler
{
    void OnChangeResolution(Vector2 resolution);
}

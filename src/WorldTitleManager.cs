/*
 * Adds resource income messages, which appear only when the active title manager is this subclass.
 */
using UnityEngine;

public class WorldTitleManager : TitleManager
{
    public ResourcesPanel _resourcesPanel;

    public static void CreateResourceMessage(ResourceType type, int value, bool isDaily)
    {
        TitleManager instance = GetInstance();
        if (instance == null)
        {
            return;
        }
        WorldTitleManager worldTitleManager = instance as WorldTitleManager;
        if (worldTitleManager == null)
        {
            return;
        }
        GameObject messageObject = worldTitleManager._resourcesPanel.CreateIncomeMessage(type, value, isDaily);
        Titles.Message message = messageObject.GetComponent<Titles.Message>();
        // Zero and positive values get a plus sign, so 5 shows +5, 0 shows +0 and -3 shows -3.
        message.Load((value >= 0 ? "+" : string.Empty) + value, null, null);
    }
}

using MapEditor;
using UnityEngine;
using UnityEngine.UI;
using static SceneUi;

/// <summary>
/// The prefabs the map editor creates: a player's slot in the map-info dialog, a road's control
/// point, an army's start marker on a battle map, the editor's town, the random armies and the
/// models of the random units.
/// </summary>
public static partial class Prefabs
{
    [RuntimeInitializeOnLoadMethod]
    static void RegisterMapEditor()
    {
        Resources.RegisterPrefab("mapEditor/playerPrefab", () => {
            var slot = Add<PlayerSlotController>("player", null);
            slot._text = Label("label", slot.transform);
            slot._color = Add<Image>("color", slot.transform);
            slot._inputField = Add<InputField>("name", slot.transform);
            slot._factionDropdown = Add<Dropdown>("faction", slot.transform);
            slot._removeButton = Button("remove", slot.transform, null, "$EDITOR_REMOVE");
            return slot.gameObject;
        });
        Resources.RegisterPrefab("mapEditor/pathPointPrefab", () => new GameObject("point", typeof(PathControlPoint)));
        // A handle the pointer picks (a collider tagged Target) and drags to another hex.
        Resources.RegisterPrefab("mapEditor/armySlotPrefab", () => {
            var slot = new GameObject("armySlot", typeof(DraggerController), typeof(BoxCollider));
            slot.tag = "Target";
            return slot;
        });
        Resources.RegisterPrefab("worldMap/towns/editorTownPrefab", () => new GameObject("editorTown", typeof(EditorTown), typeof(Animator)));
        foreach (string type in new[] { "random", "randomHero", "randomLevel1", "randomLevel2", "randomLevel3" })
            Resources.RegisterPrefab("units/random/" + type + "Model", () => new GameObject("model", typeof(Animator)));
        // An army of random units of the level; the editor places the army it wraps.
        for (int level = 1; level <= 3; level++)
        {
            int n = level;
            Resources.RegisterPrefab("mapEditor/randomArmy" + n + "Prefab", () => {
                var random = new GameObject("randomArmy" + n).AddComponent<RandomArmyController>();
                random._level = n;
                random._army = UnityHelper.CreatePrefab("worldMap/armies/armyPrefab", random.transform).GetComponent<ArmyController>();
                new GameObject("model").transform.SetParent(random._army.transform, false);
                return random.gameObject;
            });
        }
    }
}

using UnityEngine;
using System.Xml;
#if UNITY_EDITOR
using UnityEditor;
#endif
public class FortificationBuilder {

	public FortificationBuilder(PlayerController owner, string type, Faction cityFaction)
	{
		_name = type;
		_owner = owner;
		_faction = cityFaction;
	}

	public GameObjectController AddStructure(string type, string name)
	{
		GameObject prefab = (GameObject)Resources.Load("battleMap/fortification/" + type + "/" + name + "Prefab");

		Transform parent = name == "gate" ? _owner._battleUnits : _owner._fortification;

		GameObject gameObj = UnityHelper.CreatePrefab(prefab, parent);
		GameObjectController structure = gameObj.GetComponent<GameObjectController>();
		BattleUnitController unit = gameObj.GetComponent<BattleUnitController>();
		if(unit != null)
		{
			string assetName = string.Empty;
			if(name == "tower")
				assetName = "Tower";
			else if(name == "gate")
				assetName = "Gate";
			else if(name.StartsWith("wall"))
				assetName = "Wall";
			else if(name.StartsWith("barricade"))
				assetName = "Wall";

			unit.SetOwner(_owner);
			unit.SetUnitStats(ConfigStatsProvider.GetFortification(type, assetName));
		}
		return structure;
	}

	private void ProcessHexParams(XmlNode node, MapController map)
	{
		HexagonController field = GameObjectController.DeserializeHex(node, map);
		field.SetAltitudeLevel(XmlHelper.GetAttrInt(node, "level", field.GetAltitudeLevel()));
	}

	public void Build(MapController map)
	{
		if (_name == string.Empty)
			return;

		XmlNode node = XmlHelper.LoadXml("battleMap/fortification/" + (_name == "barricade" ? "barricadeConfig" : "wallsConfig"));
		foreach (XmlNode child in node.ChildNodes)
		{
			string name = XmlHelper.GetAttr(child, "name", null);

			GameObjectController structure = null;
			if(child.Name == "structure")
				structure = AddStructure(_name, name);
			else if(child.Name == "other")
				structure = AddStructure("other", name);
			else if (child.Name == "hexParams")
			{
				ProcessHexParams(child, map);
			}

			if (structure == null)
				continue;

			structure.Deserialize(child, map);
		}

	}

	string _name;
	PlayerController _owner;
	Faction _faction;
}

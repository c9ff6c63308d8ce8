/*
 * A base for unowned map places. CreateEffect spawns "fx/<name>/effectPrefab" under a parent for a
 * given number of seconds. Serialize wraps SerializeBase in a "place" element, so subclasses add
 * content by overriding SerializeBase while the element's start and end stay here.
 */
using UnityEngine;
using System.Xml;

public class PlaceController : GameObjectController
{
	virtual protected AudioSound GetSound ()
	{
		return AudioSound.None;
	}

	public void CreateEffect (Transform parent, string name, float duration)
	{
		GameObject effect = UnityHelper.CreatePrefab ("fx/" + name + "/effectPrefab", parent);
		effect.transform.localPosition = Vector3.zero;
		effect.AddComponent<FX.SimpleEffect>();
		// The delayed Destroy removes the effect after duration seconds.
		Object.Destroy(effect, duration);
	}

	virtual protected void SerializeBase (XmlWriter writer)
	{
		base.Serialize (writer);
	}

	public override void Serialize (XmlWriter writer)
	{
		writer.WriteStartElement ("place");
		SerializeBase (writer);
		writer.WriteEndElement ();
	}
}

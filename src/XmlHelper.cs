using System.IO;
using System.Xml;
using UnityEngine;

public class XmlHelper
{
	/// <summary>
	/// Loads the XML.
	/// </summary>
	/// <returns>The XML.</returns>
	/// <param name="pathToFile">Resource path.</param>
	/// <param name="pathToNode">Path to node.</param>
	public static XmlNode LoadXml(string pathToFile, string pathToNode = "")
	{
		// Path is relative to a Resources folder, without extension; a missing asset gives null,
		// and then this returns null.
		TextAsset asset = Resources.Load(pathToFile) as TextAsset;   
		return LoadXmlFromAsset(asset, pathToNode);
	}

	/// <summary>
	/// Loads this xml from text asset.
	/// </summary>
	/// <returns>The xml from asset.</returns>
	/// <param name="config">Config.</param>
	/// <param name="pathToNode">Path to node.</param>
	public static XmlNode LoadXmlFromAsset(TextAsset config, string pathToNode = "")
	{
		// A null asset returns null instead of throwing, so callers must check the result.
		if (config == null)
			return null;
		return LoadXmlFromText(config.text, pathToNode);
	}

	/// <summary>
	/// Loads the xml from file.
	/// </summary>
	/// <returns>The xml from file.</returns>
	/// <param name="filePath">File path.</param>
	/// <param name="pathToNode">Path to node.</param>
	public static XmlNode LoadXmlFromFile(string filePath, string pathToNode = "")
	{
		using (StreamReader reader = new StreamReader(filePath))
		{
			XmlNode result = LoadXmlFromText(reader.ReadToEnd(), pathToNode);
			return result;
		}
	}

	/// <summary>
	/// Loads this xml from text.
	/// </summary>
	/// <returns>The xml from text.</returns>
	/// <param name="xmlText">Xml text.</param>
	/// <param name="pathToNode">Path to node.</param>
	public static XmlNode LoadXmlFromText(string xmlText, string pathToNode = "")
	{
		XmlDocument doc = new XmlDocument();
		// With no resolver, external DTDs and entities referenced by the text are not fetched.
		doc.XmlResolver = null;
		doc.LoadXml(xmlText);
		XmlNode root = doc.DocumentElement;
		// An empty path returns the root element; a path with no match makes SelectSingleNode
		// return null.
		XmlNode resultNode = pathToNode != string.Empty ? root.SelectSingleNode(pathToNode) : root;
		return resultNode;
	}

	/// <summary>
	/// Return Coordinates from XmlNode
	/// </summary>
	/// <param name="node">XmlNode</param>
	/// <returns>Coordinates (-1, -1) means invalid</returns>
	public static int2 GetCoordinates(XmlNode node)
	{
		int x;
		int y;
		// Both x and y must parse, otherwise the result is (-1, -1); e.g. x="3" y="a" gives (-1,
		// -1).
		if (int.TryParse(node.Attributes["x"].Value, out x) && int.TryParse(node.Attributes["y"].Value, out y))
			return new int2(x, y);
		return new int2(-1, -1);
	}

	public static bool GetAttrBool(XmlNode node, string attrName, bool defValue = false)
	{
		bool value;
		// A null node or a missing attribute falls back to defValue, as does text that does not
		// parse.
		XmlAttribute attr = node?.Attributes[attrName];
		if (attr != null && bool.TryParse(attr.Value, out value))
			return value;
		return defValue;
	}

	public static int GetAttrInt(XmlNode node, string attrName, int defValue = 0)
	{
		int value;
		XmlAttribute attr = node?.Attributes[attrName];
		if (attr != null && int.TryParse(attr.Value, out value))
			return value;
		return defValue;
	}

	public static float GetAttrFloat(XmlNode node, string attrName, float defValue = 0f)
	{
		float value;
		XmlAttribute attr = node?.Attributes[attrName];
		if (attr != null && float.TryParse(attr.Value, out value))
			return value;
		return defValue;
	}

	public static Vector3 GetAttrVector3(XmlNode node, string attrName)
	{
		string value = node.Attributes[attrName] != null ? node.Attributes[attrName].Value : null;
		if (value != null)
		{
			// Drops the first and last characters, so "(1,2,3)" becomes "1,2,3" before splitting.
			value = value.Substring(1, value.Length - 2);
			string[] splitArray = value.Split("," [0]);
			return new Vector3(float.Parse(splitArray[0]), float.Parse(splitArray[1]), float.Parse(splitArray[2]));
		}

		return Vector3.zero;
	}

	public static Color GetAttrColor(XmlNode node, string attrName)
	{
		string value = node.Attributes[attrName] != null ? node.Attributes[attrName].Value : null;
		if (value != null)
		{
			// Drops five leading characters and the last one, so "RGBA(0.1,0.2,0.3,1)" becomes
			// "0.1,0.2,0.3,1".
			value = value.Substring(5, value.Length - 6);
			string[] splitArray = value.Split("," [0]);
			return new Color(float.Parse(splitArray[0]), float.Parse(splitArray[1]), float.Parse(splitArray[2]), float.Parse(splitArray[3]));
		}

		return Color.black;
	}

	public static T GetAttrEnum<T>(XmlNode node, string attrName, T defValue)
	{
		// A missing attribute passes null on to ToEnum together with defValue.
		return Extensions.ToEnum<T>(GetAttr(node, attrName, null), true, defValue);
	}

	/// <summary>
	/// Getting value form XmlNode
	/// </summary>
	/// <param name="node">XmlNode</param>
	/// <param name="attrName">Name of attribute</param>
	/// <returns>Value of attribute</returns>
	public static string GetAttr(XmlNode node, string attrName, string defValue = null)
	{
		// Comment nodes carry no attributes, so they return the default.
		if (node == null || node.NodeType == XmlNodeType.Comment)
            return defValue;
        XmlAttribute attr = node.Attributes[attrName];
		string result = attr != null ? attr.Value : defValue;
		// An attribute that is present but null still yields defValue.
		return result != null ? result : defValue;
	}

	public static bool HasAttr(XmlNode node, string attrName)
	{
		return node.Attributes[attrName] != null;
	}

	public static bool GetBool(XmlNode node, bool defaultVal = false)
	{
		bool value;
		return bool.TryParse(node.InnerText, out value) ? value : defaultVal;
	}

	public static int GetInt(XmlNode node, int defaultVal = 0)
	{
		int value;
		return int.TryParse(node.InnerText, out value) ? value : defaultVal;
	}

	public static float GetFloat(XmlNode node, float defaultVal)
	{
		float value;
		return float.TryParse(node.InnerText, out value) ? value : defaultVal;
	}

	/// <summary>
	/// Sets the value of attribute.
	/// </summary>
	/// <param name="node">Node.</param>
	/// <param name="attrName">Attribute name.</param>
	/// <param name="value">New value.</param>
	public static void SetAttr(XmlNode node, string attrName, string value)
	{
		node.Attributes[attrName].Value = value;
	}
}

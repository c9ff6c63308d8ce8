/*
 * Trigger is the base for actions that run when an army enters a hex. Create builds an instance
 * with new(), reads its name and needHuman flag, and passes each child node to LoadAttribute so
 * that subclasses can read their own data. Check gates execution, and Execute performs the action.
 */
using UnityEngine;
using System.Xml;

public class Trigger
{
  private string _name;
  private string _text = string.Empty;
  private bool _needHumanPlayer = true;

  public Trigger()
  {     
  }

  public static T Create<T>(XmlNode node, WorldMapController map) where T : Trigger, new()
  { 
    T t = new T();

    t._name = XmlHelper.GetAttr(node, "name", "Empty");
    // Without the attribute, the trigger fires only for armies owned by a human player.
    t._needHumanPlayer = XmlHelper.GetAttrBool(node, "needHuman", true);
    foreach (XmlNode child in node)
    {
      t.LoadAttribute(child, map);
    }
    return t;
  }

  protected virtual void LoadAttribute(XmlNode node, WorldMapController map)
  {
  }

  public virtual bool Check(WorldHexagonController hex, ArmyController army)
  {
    // This rejects AI-owned armies when a human is required. Overrides can add further conditions.
    if (_needHumanPlayer && !army.GetOwner().IsHuman())
    {
      return false;
    }
    return true;
  }

  public virtual void Execute(ArmyController movingArmy)
  {
    Debug.Log("Trigger executed: " + _text);
  }
}

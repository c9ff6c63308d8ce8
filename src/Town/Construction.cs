/*
 * Construction is the base for timed town projects that are read from XML. Create builds the
 * requested subclass through its non-public constructor and then calls Load, which fills the name,
 * title, gold, duration and the list of effects that apply after building. Subclasses override
 * Construct to raise their completion event, and can override GetDuration to shorten the time.
 * Each effect stores a localization key, and a second info key is derived from it when the title
 * is set.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Town
{
  // Construction: Upgrade or Migration
  public class Construction : Item
  {     
    protected int _duration;
    public List<OnUpgradeEffect> _upgradeEffects; // Effects after town upgrade completed

    protected Construction()
    {      
    }

    // Factory
    public static Construction Create<T>(XmlNode node) where T : Construction
    {
      // Passing true lets Activator use non-public constructors, which Migration and Upgrade need
      // because both have only private ones.
      T c = Activator.CreateInstance(typeof(T), true) as T;
      c.Load(node);
      return c;
    }

    public virtual int GetDuration(TownController town)
    {
      return _duration;
    }

    // Load params from xml node
    protected void Load(XmlNode node)
    {
      _name     = XmlHelper.GetAttr(node, "name", null);
      _title    = XmlHelper.GetAttr(node, "title", null);
      _gold     = XmlHelper.GetAttrInt(node, "gold", 0);
      _duration = XmlHelper.GetAttrInt(node, "duration", 0);

      // The list is rebuilt on every Load. Only "builtEffect" children become effects, and all
      // other children are ignored.
      _upgradeEffects = new List<OnUpgradeEffect>();
      foreach (XmlNode child in node)
      {
        if (child.Name == "builtEffect")
        {
          OnUpgradeEffect ec = new OnUpgradeEffect();
          ec._name = XmlHelper.GetAttr(child, "name", null);
          // Without a title attribute, SetTitle is never called, so both _title and _info stay
          // null.
          if (XmlHelper.HasAttr(child, "title"))
          {
            ec.SetTitle(XmlHelper.GetAttr(child, "title", null));
          }
          ec._value = XmlHelper.GetAttrInt(child, "value", 0);
          // Effects are shown in the GUI unless the attribute sets this to false.
          ec._guiVisible = XmlHelper.GetAttrBool(child, "guiVisible", true);
          _upgradeEffects.Add(ec);
        }
      }
    }

    public virtual void Construct(TownController town)
    {
    }

    public class OnUpgradeEffect
    {
      protected string _title;
      protected string _info;

      public string _name;
      public int _value;
      public bool _guiVisible;

      public OnUpgradeEffect()
      {        
      }

      public void SetTitle(string key)
      {
        _title = key;
        // The info key is derived from the title key; for example, "X" becomes "X_INFO".
        _info  = key + "_INFO";
      }

      public string GetTitle()
      {
        return Localization.Get(_title);
      }

      public string GetInfo()
      {
        return Localization.Get(_info);
      }
    }
  }
}

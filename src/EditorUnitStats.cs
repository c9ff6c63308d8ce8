/*
 * Unit stats that carry only a faction and a unit type name.
 */
using UnityEngine;

public class EditorUnitStats : UnitStats
{
   public EditorUnitStats( string faction, string type )
   {
      _name = type;
      _faction = faction;
   }
}

using System;
using System.Xml;

/// Base class for abilities.
public class Ability 
{
	protected string _name = "Ability";

	/// Initializes the object.
	public Ability ()
	{
	}

	/// Gettert for the name.
	public virtual string Name {
		get {
			return _name;
		}
	}

	public virtual string GetLocalizedName ()
	{
		UnityEngine.Debug.LogWarning ("Call to Ability::GetLocalizedName");
		return Name;
	}

	/// Checks if the ability is visible in a buttons group.
	public virtual bool VisibleInGui ()
	{
		return true;
	}

	/// Retreives a hex from a selection object.
	public static HexagonController GetHex (UnityEngine.GameObject selection)
	{
		if (selection == null) {
			return null;
		}
		var selectionUnit = selection.GetComponent<GameObjectController> ();
		// A unit selection resolves to its hex, and anything else to its own hex component.
		return selectionUnit != null ? selectionUnit.Hex : selection.GetComponent<HexagonController> ();
	}

	/// Retreives a unit from a hex field.
	public static T GetOccupyingObject<T> (UnityEngine.GameObject hexObj)
		where T : GameObjectController
	{
		var hex = Ability.GetHex (hexObj);
		var occupyingObj = hex != null ? hex.OccupiedBy : null;
		return occupyingObj != null ? occupyingObj.GetComponent<T> () : null;
	}

	/// Gets filter for target selection.
	public virtual SelectionFlag GetSelectionFlag ()
	{
		return SelectionFlag.Any;
	}

	/// Checks if the object can be selected as a target.
	public virtual bool FitsSelection (UnityEngine.GameObject selection, GameUIController ui)
	{
		var targetType = GetSelectionFlag ();
		var occupyingObj = GetOccupyingObject<OwnedObjectController> (selection);
		var hex = GetHex (selection);

		// For an occupied hex, the occupant must pass every flag check and the flag for the hex
		// itself is not checked.
		if (occupyingObj) {
			if (occupyingObj.GetComponent<TownController> () != null &&
			    !targetType.Contains (SelectionFlag.Town)) {
				return false;
			}
			if (!targetType.Contains (SelectionFlag.SelectedUnit) &&
			    ui.SelectedUnit () == occupyingObj) {
				return false;
			}
			if (!targetType.Contains (SelectionFlag.PlayerUnit) &&
			    ui.CurrentPlayer () == occupyingObj.GetOwner ()) {
				return false;
			}
			if (!targetType.Contains (SelectionFlag.EnemyUnit) &&
			    ui.CurrentPlayer () != occupyingObj.GetOwner ()) {
				return false;
			}
			return true;
		} else if (hex != null && !hex.IsBlocked () && targetType.Contains (SelectionFlag.EmptyField)) {
			return true;
		} else if (hex != null && targetType.Contains (SelectionFlag.Any)) {
			return true;
		} else
			return false;
	}

	/// LMB action. Checks if the selected object fits the target flag and returns a result.
	public virtual AbilityReturn SelectTarget (UnityEngine.GameObject selection, GameUIController ui)
	{
		// A fitting target waits for a confirming DoAction; a miss lets the UI deselect.
		return FitsSelection (selection, ui) ? AbilityReturn.MustWait : AbilityReturn.CanDeselect;
	}

	/// LMB action. Do the action with the target.
	public virtual AbilityReturn DoAction (UnityEngine.GameObject selection, GameUIController ui)
	{
		return AbilityReturn.CanDeselect;
	}

	/// Highlights help info for the ability.
	public virtual void Highlight (GameUIController ui)
	{
		ui.HighlightNothing ();
	}

	/// Loads attributes from an xml node.
	protected virtual void LoadAttribute (System.Xml.XmlNode node)
	{
		UnityEngine.MonoBehaviour.print ("Undefined ability attribute: " + node.Name);
	}

	/// Loads an attribute from an xml node.
	public virtual void Load (XmlNode node)
	{
		_name = XmlHelper.GetAttr (node, "name", _name);

		// Each child node is one attribute, passed to the most derived LoadAttribute.
		foreach (XmlNode n in node) {
			LoadAttribute (n);
		}
	}
	
	/// Creates an ability from xml node.
	public static Ability Create (System.Xml.XmlNode node)
	{
		// A node without a type attribute yields null, not an exception.
		var type = XmlHelper.GetAttr (node, "type", null);
		if (type == null) {
			return null;
		}
		
		// The type name resolves in the calling assembly and requires a public parameterless
		// constructor.
		var handler = System.Activator.CreateInstance (null, type);
		var ab = (Ability)handler.Unwrap ();
		ab.Load (node);
		return ab;
	}
};

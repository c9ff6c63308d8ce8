using UnityEngine;

/// Base class for unit type passives.
internal class UnitTypePassive : PassiveAbility
{
	/// Unit types are not shown in a buttons group.
	public override bool VisibleInGui ()
	{
		// Unit type markers act as tags found by type and have no button.
		return false;
	}
}

/// Class for elf units.
internal class ElfType : UnitTypePassive
{
}

/// Class for undead units.
internal class UndeadType : UnitTypePassive
{
}

/// Class for skeletons.
internal class SkeletonType : UnitTypePassive
{
}

/// Class for things.
internal class ThingType : UnitTypePassive
{
}

/// Class for summoned units.
internal class SummonedType : UnitTypePassive
{
}

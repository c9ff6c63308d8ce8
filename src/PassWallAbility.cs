using UnityEngine;

/// Walk through walls ability.
internal class PassWallAbility : PassiveAbility
{
}

/// Passive that prevents a corpse remain.
internal class NoCorpseAbility : PassiveAbility
{
}

/// Passive that allows to move on water.
internal class MoveOnWater : PassiveAbility
{
}

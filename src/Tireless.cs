using UnityEngine;

/// Tireless passive.
internal class Tireless : PassiveAbility
{
}

/// Guided arrows passive.
internal class GuidedArrows : PassiveAbility
{
}

/// Fearless passive.
internal class Fearless : PassiveAbility
{
}

/// Charge passive.
internal class Charge : PassiveAbility
{
}

/// A passive which gives an income around allies town.
internal class IncomeAbility : PassiveAbility
{
}

/// A fast migration for flying units.
internal class FastMigration : PassiveAbility
{
}

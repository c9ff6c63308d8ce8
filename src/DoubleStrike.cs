using System;
using UnityEngine;

/// Double strike passive.
internal class DoubleStrike : PassiveAbility
{
}

/// First strike passive.
internal class FirstStrike : PassiveAbility
{
}

/*
 * Four start bonus choices; Random is zero, so it is the default.
 */
namespace MainMenu
{
    public enum StartBonus
    {
        Random,
        Artifact,
        Gold,
        Spell
    }
}

namespace ArmyPanel
{
    /// <summary>
    /// The moves a unit has left, as a fill of its maximum; an empty slot gives an empty bar.
    /// </summary>
    public class UnitBar : Bar
    {
        public void SetUnit(UnitStats unit)
        {
            _image.fillAmount = unit != null ? (float)unit.GetMoves() / unit.GetMaxMoves() : 0f;
        }
    }
}

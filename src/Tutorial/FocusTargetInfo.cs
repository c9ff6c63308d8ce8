namespace Tutorial
{
    /// <summary>
    /// Focus step on a battle unit: clicking it closes the step and opens the unit's full info
    /// (abilities included).
    /// </summary>
    public class FocusTargetInfo : FocusTargetSimple
    {
        public static new FocusTargetInfo Create(TutorialModal modal, FocusProperties props)
        {
            return FocusTarget.CreateFocus<FocusTargetInfo>(modal, props, "focusInfoPrefab");
        }

        public override void OnClick()
        {
            if (this.IsValid() == false)
            {
                return;
            }
            BattleUnitController unit = _props._hex != null && _props._hex.OccupiedBy ? _props._hex.OccupiedBy.GetComponent<BattleUnitController>() : null;
            base.OnClick();
            if (unit)
            {
                GameController.GetInstance()._battleUI.ShowUnitExtendedInfo(unit.GetUnitStats());
            }
        }
    }
}

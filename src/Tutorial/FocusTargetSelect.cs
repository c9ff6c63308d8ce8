namespace Tutorial
{
    /// <summary>
    /// Focus step on a unit: clicking it selects the unit standing on the focused hex.
    /// </summary>
    public class FocusTargetSelect : FocusTargetSimple
    {
        public static new FocusTargetSelect Create(TutorialModal modal, FocusProperties props)
        {
            return FocusTarget.CreateFocus<FocusTargetSelect>(modal, props, "focusSelectPrefab");
        }

        public override void OnClick()
        {
            if (this.IsValid() == false)
            {
                return;
            }
            GameObjectController unit = _props._hex != null ? _props._hex.OccupiedBy : null;
            if (unit)
            {
                GameController.GetInstance()._ui.SelectUnit(unit.gameObject, true);
            }
            base.OnClick();
        }
    }
}

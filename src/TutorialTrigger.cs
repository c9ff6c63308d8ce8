using System.Collections.Generic;
using System.Xml;
using Tutorial;

/// <summary>
/// Shows a tutorial modal when an army steps on its hex. Each child element is one step: its
/// attributes become the step's attributes ("text", "target" …), and x, y name the hex to focus,
/// otherwise the army's own hex.
/// </summary>
public class TutorialTrigger : Trigger
{
  private List<FocusProperties> _steps = new List<FocusProperties>();

  protected override void LoadAttribute(XmlNode node, WorldMapController map)
  {
    FocusProperties props = new FocusProperties(node.Attributes["x"] != null ? GameObjectController.DeserializeHex(node, map) : null);
    foreach (XmlAttribute attr in node.Attributes)
    {
      props._attributes[attr.Name] = attr.Value;
    }
    _steps.Add(props);
  }

  public override void Execute(ArmyController movingArmy)
  {
    HumanPlayer player = movingArmy.GetOwner() as HumanPlayer;
    if (player == null)
    {
      return;
    }
    TutorialModal guide = TutorialModal.Create();
    foreach (FocusProperties props in _steps)
    {
      if (props._hex == null && props._attributes["target"] != "ui")
      {
        props._hex = movingArmy.Hex;
      }
      guide.AddTarget(props);
    }
    player.AddEvent(guide);
  }
}

/*
 * TreasureController is a resource pile that can also hold artifacts, and it cannot be destroyed
 * while any artifact remains. A visiting hero first sees a treasure window and takes the loot when
 * it confirms. Other armies receive only the base resources. Artifacts are saved as child elements
 * by name.
 */
using System.Collections.Generic;
using System.Xml;

public class TreasureController : ResourceController 
{
  private List<Artifact> _artifacts = new List<Artifact>();

  public TreasureController()
  {
  }

  public override bool CanDestroy() 
  {
    return _artifacts.Count == 0;
  }

  public void AddArtifact(Artifact artifact)
  {
    _artifacts.Add(artifact);
  }


  // Object moved(human hero only)
  public override void AnnounceResources(ArmyController visitor) 
  {    
    // Only the first artifact is shown in the window, but AddResources later hands over all of
    // them.
    Artifact artifact = (_artifacts.Count > 0) ? _artifacts[0] : null;
    if (artifact != null)
    {
      if (visitor.HasHero())
      {
        // The transfer is deferred to the window's callback, so nothing is taken until the window
        // confirms.
        Modals.Open(ResourceWindow.CreateTreasure(_gold, artifact, () => { AddResources(visitor); }));
      }
      else
      {
        // An army without a hero still collects the gold. The artifacts stay here, because
        // AddResources transfers them only to a hero.
        visitor.GetOwner().AddNews(Localization.Get("$NEWS_ONLY_HERO_PICKS_ARTIFACT"), null);
        AddResources(visitor);
      }
    }
    else
    {
      AddResources(visitor);
    }
  }

  // Hero accepts gold and artifact (AI or Human)
  public override void AddResources(ArmyController visitor)
  {
    HeroStats hero = visitor.GetHero() as HeroStats;
    if (hero != null)
    {
      foreach (Artifact artifact in _artifacts)
      {
        hero.AddArtifact(artifact);
      }
      // Clearing the list after the transfer makes CanDestroy return true.
      _artifacts.Clear();
    }

    base.AddResources(visitor);
  }


  // Serialization
  protected override void SerializeBase(XmlWriter writer)
  {
    base.SerializeBase(writer);
    foreach (Artifact artifact in _artifacts)
    {
      // A null artifact is written as an empty element, and DeserializeChildNode skips empty
      // elements when loading.
      writer.WriteElementString("artifact", (artifact != null) ? artifact.Name : string.Empty);
    }
  }

  protected override void DeserializeChildNode(XmlNode node)
  {
    if ((node.Name == "artifact") && (node.InnerText != string.Empty))
    {
      _artifacts.Add(ConfigStatsProvider.GetArtifact(node.InnerText));
    }
    else
    {
      base.DeserializeChildNode(node);
    }
  }
}

using System.Xml;

/// <summary>
/// An artifact: a group of passive abilities with a price, carried by a hero.
/// </summary>
public class Artifact : MultiPassiveAbility {
    private int _price;

    public override PassiveAbility.Priority GetPriority() {
        return PassiveAbility.Priority.Artifact;
    }

    public int GetPrice() {
        return _price;
    }

    public static Artifact Create(XmlNode node) {
        var artifact = new Artifact();
        artifact._source = artifact;
        artifact._price = XmlHelper.GetAttrInt(node, "price", 0);
        artifact.Load(node);
        return artifact;
    }
}

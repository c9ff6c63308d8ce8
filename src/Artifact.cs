using System.Xml;

/// <summary>
/// Relikvie: skupina pasivních schopností s cenou, kterou nese hrdina.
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

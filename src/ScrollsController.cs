/*
 * Holds one spell on the map. Announcing it opens a scroll window whose callback grants the spell,
 * and the spell is saved by name and looked up in config on load.
 */
using System;
using System.Xml;

public class ScrollsController : ResourceController
{
    MagicAbility _spell;

    public override void AnnounceResources(ArmyController visitor) {
        if (_spell != null) {
            Modals.Open(ResourceWindow.CreateScroll(_spell, delegate() { AddResources(visitor); }));
        }
    }

    public override void AddResources(ArmyController visitor) {
        PlayerController player = visitor.GetOwner();
        // The learn-spell news appears only when AddSpell returns true, while the base handling
        // runs either way.
        if (player.AddSpell(_spell)) {
            var parser = new SimpleAnnotationParser("name", _spell.GetLocalizedName());
            player.AddNews(Localization.Get("$NEWS_LEARN_SPELL", parser), player);
        }
        base.AddResources(visitor);
    }

    protected override void SerializeBase(XmlWriter writer) {
        base.SerializeBase(writer);
        writer.WriteElementString("spell", _spell != null ? _spell.Name : String.Empty);
    }

    protected override void DeserializeChildNode(XmlNode node) {
        // An empty name, as written when there is no spell, leaves _spell null.
        if (node.Name == "spell" && node.InnerText != String.Empty) {
            _spell = ConfigStatsProvider.GetSpell(node.InnerText);
        }
        else {
            base.DeserializeChildNode(node);
        }
    }
}

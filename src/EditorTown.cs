/*
 * A map-editor town that keeps a free faction string and writes and reads it as the town element's
 * faction attribute, next to the base town data.
 */
using UnityEngine;
using System.Xml;

public class EditorTown : TownController
{
   public string _editorFaction = "random";

   /// <summary>
   /// The enum cast accepts any int and does no range check.
   /// </summary>
   public void SetStatus( int status ) { _status = (Status)status; }

    public override void Serialize( XmlWriter writer )
   {
      writer.WriteStartElement( "town" );
      SerializeBase( writer );
      writer.WriteAttributeString( "faction", _editorFaction );
      writer.WriteStartElement("spells");
        writer.WriteEndElement();
        writer.WriteEndElement();
   }

   public override void Deserialize( XmlNode node, MapController map )
   {
      _editorFaction = XmlHelper.GetAttr( node, "faction", null );
      _faction = new Faction( _editorFaction );
      // A missing status attribute defaults to Settlement.
      _status = (Status)XmlHelper.GetAttrInt( node, "status", (int)Status.Settlement );
      DeserializeBase( node, map );
   }
}

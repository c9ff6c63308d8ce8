/*
 * Keeps the players as its child transforms, gives indexed and enumerable access to their
 * PlayerController components, and runs whole-game steps over them: map visibility for everyone
 * but the independents, the end-of-game check, and saving or loading a "players" element.
 * Deserialize rebuilds the children from a prefab chosen by each player's type and remembers which
 * one is the independents.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class PlayersController : MonoBehaviour, IEnumerable<PlayerController>
{
    public PlayerController _independents;

    public int Count
    {
        get { return this.transform.childCount; }
    }

    public PlayerController Player(int i)
    {
        // Out-of-range indices give null instead of throwing.
        return i < 0 || i >= Count ? null : this.transform.GetChild(i).GetComponent<PlayerController>();
    }

    public IEnumerator<PlayerController> GetEnumerator()
    {
        for (int i = 0; i < Count; i++)
        {
            // Yields players in child order through Player(i).
            yield return Player(i);
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public void SetVisibility(WorldMapController map)
    {
        foreach (Transform childTransform in this.transform)
        {
            PlayerController controller = childTransform.GetComponent<PlayerController>();
            // The independents reveal nothing on the map.
            if (controller == _independents )
            {
                continue;
            }
            controller.SetVisibility( map );
        }
    }

    /// <summary>
    /// index is the bit value from PlayerController.GetIndex, not a child position: 4 finds the
    /// player with id 2; null when nobody matches.
    /// </summary>
    public PlayerController GetPlayer( int index )
    {
        foreach ( Transform child in this.transform )
        {
            PlayerController controller = child.GetComponent<PlayerController>();
            if ( controller.GetIndex() == index )
            {
                return controller;
            }
        }
        return null;
    }

    public void Clear()
    {
        UnityHelper.DestroyChildren( this.transform );
    }

    /// <summary>
    /// Independents never count; the game ends only when exactly one other player still owns an
    /// army or a town, and with none left nothing happens here.
    /// </summary>
    public void CheckGameEnd()
    {
        // Check for win conditions
        int alivePlayersCount = 0;
        PlayerController alivePlayer = null;
        foreach (Transform child in this.transform)
        {
            PlayerController player = child.GetComponent<PlayerController>();
            if (player.IsIndependents() == false &&
                player.IsAlive() )
            {
                alivePlayer = player;
                alivePlayersCount++;
            }
        }
        if (alivePlayersCount == 1)
        {
            EventController.OnGameEnd( alivePlayer );
        }
    }

    public void Serialize( XmlWriter writer )
    {
        writer.WriteStartElement( "players" );
        foreach ( Transform child in this.transform )
        {
            PlayerController controller = child.GetComponent<PlayerController>();
            controller.Serialize( writer );
        }
        writer.WriteEndElement();
    }

    public void Deserialize(XmlNode node, MapController map)
    {
        // Existing players are removed first. A missing playerType reads as Human here, and any
        // type other than Human, Computer and TutorialComputer builds an independents prefab that
        // becomes _independents, so with several such entries the last one is kept.
        Clear();
        foreach ( XmlNode player in node.ChildNodes )
        {
            PlayerController controller = null;
            string name = XmlHelper.GetAttr( player, "name" );
            string playerTypeStr = XmlHelper.GetAttr(player, "playerType", "Human");
            PlayerController.PlayerType playerType = playerTypeStr.ToEnum<PlayerController.PlayerType>(true, PlayerController.PlayerType.Independents );
            if ( playerType == PlayerController.PlayerType.Human )
            {
                controller = UnityHelper.CreatePrefab( "playerPrefab", this.transform, name ).GetComponent<PlayerController>();
            }
            else if (playerType == PlayerController.PlayerType.Computer)
            {
                controller = UnityHelper.CreatePrefab( "computerPlayerPrefab", this.transform, name ).GetComponent<PlayerController>();
            }
            else if (playerType == PlayerController.PlayerType.TutorialComputer)
            {
                controller = UnityHelper.CreatePrefab( "tutorialComputerPlayerPrefab", this.transform, name ).GetComponent<PlayerController>();
            }
            else
            {
                _independents = controller = UnityHelper.CreatePrefab( "independentsPrefab", this.transform, name ).GetComponent<PlayerController>();
            }
            controller.Deserialize( player, map );
        }
    }
}

/*
 * Manages up to MaxPlayersCount slot children, each holding at most one PlayerTableItem row.
 * LoadItems fills slots from a scenario's players node and gives human control to the first filled
 * row in single player or the first two otherwise. Adapt walks the same node list with the same
 * slot counting to write each row's choices back. Color lookup, human counting and slot reordering
 * all scan the slot children.
 */
using System;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

namespace MainMenu
{
	public class PlayersTable : DragAndDrop.Adapter
	{
		/// <summary>
		/// Player nodes past this count get no slot and are left unchanged by Adapt.
		/// </summary>
		public static int MaxPlayersCount = 4;
		private int _humanPlayersCount;
		private bool _isSinglePlayer = true;
		public Sprite _redBackground;
		public Sprite _blueBackground;
		public bool IsSinglePlayer()
		{
			return this._isSinglePlayer;
		}
		public void Clear()
		{
			// Empty slots stop catching raycasts; LoadItems turns raycasts back on only for slots
			// it fills.
			foreach (Transform slot in transform)
			{
				UnityHelper.DestroyChildren(slot);
				slot.GetComponent<Image>().raycastTarget = false;
			}
		}
		public void LoadItems(XmlNode scenarioNode, GameType type)
		{
			this.Clear();
			this._isSinglePlayer = (type == GameType.Singleplayer);
			int slotIndex = -1;
			// ".//players" takes the first players element anywhere under the scenario root.
			XmlNode playersNode = scenarioNode.SelectSingleNode(".//players");
			for (XmlNode playerNode = playersNode.FirstChild; playerNode != null; playerNode = playerNode.NextSibling)
			{
				// The index advances for every node, so the third node uses slot 2 even if an
				// earlier node was skipped.
				if (++slotIndex >= PlayersTable.MaxPlayersCount)
				{
					break;
				}
				// A player named "Independents" gets no row; its slot stays empty but still uses
				// up an index.
				if (playerNode.Attributes["name"].Value != "Independents")
				{
					Transform child = transform.GetChild(slotIndex);
					child.GetComponent<Image>().raycastTarget = true;
					string str = (BuildConfiguration._gameVersion != GameVersion.Demo) ? "playerItemPrefab" : "playerDemoItemPrefab";
					GameObject item = UnityHelper.CreatePrefab("mainMenu/" + str, child, null);
					PlayerTableItem row = item.GetComponent<PlayerTableItem>();
					row.LoadFromXml(playerNode);
				}
			}
			// SetHumanPlayers(2) makes the first two filled rows human and the rest computer.
			this.SetHumanPlayers(this._isSinglePlayer ? 1 : 2);
		}
		private void AdaptBonus(XmlNode player, StartBonus bonus)
		{
			if (bonus == StartBonus.Random)
			{
				// A Random bonus is replaced by a random value drawn from every enum member, which
				// can include Random again.
				bonus = (StartBonus)UnityEngine.Random.Range(0, Enum.GetNames(typeof(StartBonus)).Length);
			}
			XmlDocument ownerDocument = player.OwnerDocument;
			string namespaceURI = ownerDocument.DocumentElement.NamespaceURI;
			XmlNode bonusNode = ownerDocument.CreateNode(XmlNodeType.Element, "startBonus", namespaceURI);
			XmlNode bonusTypeNode = ownerDocument.CreateNode(XmlNodeType.Element, bonus.ToString().ToLower(), namespaceURI);
			bonusNode.AppendChild(bonusTypeNode);
			player.AppendChild(bonusNode);
		}
		/// <summary>
		/// Replaces the type of the first "randomHero" unit in the player's army children with the
		/// chosen hero, then stops. Nodes without such a unit are left as they are.
		/// </summary>
		private void AdaptHero(XmlNode node, string heroName)
		{
			foreach (XmlNode child in node)
			{
				if (child.Name == "army")
				{
					foreach (XmlNode unit in child)
					{
						if (unit.Name == "unit" && XmlHelper.GetAttr(unit, "type", null) == "randomHero")
						{
							XmlHelper.SetAttr(unit, "type", heroName);
							return;
						}
					}
				}
			}
		}
		public void Adapt(XmlNode playersNode)
		{
			// computerCount counts computer players, to give them numbered names like "Computer I.",
			// "Computer II.".
			int computerCount = 0;
			int slotIndex = -1;
			for (XmlNode playerNode = playersNode.FirstChild; playerNode != null; playerNode = playerNode.NextSibling)
			{
				if (++slotIndex >= PlayersTable.MaxPlayersCount)
				{
					break;
				}
				if (playerNode.Attributes["name"].Value != "Independents")
				{
					// The row is the slot's first child, placed there by LoadItems.
					GameObject item = transform.GetChild(slotIndex).GetChild(0).gameObject;
					PlayerTableItem row = item.GetComponent<PlayerTableItem>();
					string playerName = row._playerName;
					if (!row._isHuman)
					{
						playerName += string.Format(" {0}.", UnityHelper.ToRoman(++computerCount));
					}
					XmlHelper.SetAttr(playerNode, "name", playerName);
					XmlHelper.SetAttr(playerNode, "faction", row._factionName);
					XmlHelper.SetAttr(playerNode, "color", row._colorIndex.ToString());
					XmlHelper.SetAttr(playerNode, "playerType", (!row._isHuman) ? "Computer" : "Human");
					string hero = row.GetHero();
					// "Random" leaves the randomHero unit as it is.
					if (hero != "Random")
					{
						this.AdaptHero(playerNode, hero);
					}
				}
			}
		}
		/// <summary>
		/// Checks every filled slot, including the row that is asking.
		/// </summary>
		private bool IsColorUsed(int color)
		{
			foreach (Transform slot in transform)
			{
				if (slot.childCount != 0)
				{
					PlayerTableItem row = slot.GetChild(0).GetComponent<PlayerTableItem>();
					if (color == row._colorIndex)
					{
						return true;
					}
				}
			}
			return false;
		}
		private int GetNextColor(int actual)
		{
			// Wraps the last color back to 0.
			return (actual != FlagColor.Count - 1) ? (actual + 1) : 0;
		}
		/// <summary>
		/// Steps forward until a color no row uses, or until it is back at the start. For example,
		/// with four colors, from index 1 with colors 1 and 2 taken, it tries 2 and then returns 3.
		/// If every color is taken, it returns index.
		/// </summary>
		public int FindNextColor(int index)
		{
			int color = index;
			do
			{
				color = this.GetNextColor(color);
			}
			while (this.IsColorUsed(color) && color != index);
			return color;
		}
		public int GetHumanPlayersCount()
		{
			return this._humanPlayersCount;
		}
		public void UpdatePlayersCount()
		{
			this._humanPlayersCount = 0;
			foreach (Transform slot in transform)
			{
				if (slot.childCount != 0)
				{
					PlayerTableItem row = slot.GetChild(0).GetComponent<PlayerTableItem>();
					if (row._isHuman)
					{
						this._humanPlayersCount++;
					}
				}
			}
		}
		/// <summary>
		/// The counter drops only on filled slots, so empty slots do not use up human places.
		/// </summary>
		private void SetHumanPlayers(int count)
		{
			foreach (Transform slot in transform)
			{
				if (slot.childCount != 0)
				{
					PlayerTableItem row = slot.GetChild(0).GetComponent<PlayerTableItem>();
					row.SetControls(count > 0);
					count--;
				}
			}
		}
		public void RandomizePlayersOrder()
		{
			foreach (Transform slot in transform)
			{
				slot.SetSiblingIndex(UnityEngine.Random.Range(0, transform.childCount - 1));
			}
			// Walking from the end visits each slot once, because moving slot i to the end shifts
			// only the slots after it, which have already been checked. Empty slots end up after
			// all filled ones.
			for (int i = transform.childCount - 1; i >= 0; i--)
			{
				Transform child = transform.GetChild(i);
				if (child.childCount == 0)
				{
					child.SetAsLastSibling();
				}
			}
		}
	}
}

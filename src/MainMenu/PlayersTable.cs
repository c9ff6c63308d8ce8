using System;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

namespace MainMenu
{
	/// <summary>
	/// Holds MaxPlayersCount slot children; each slot holds at most one PlayerTableItem child, and
	/// an empty slot means that player is absent.
	/// </summary>
	public class PlayersTable : DragAndDrop.Adapter
	{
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
			foreach (Transform transform in base.transform)
			{
				UnityHelper.DestroyChildren(transform);
				// Empty slots stop taking raycasts; LoadItems turns them on again for slots it
				// fills.
				transform.GetComponent<Image>().raycastTarget = false;
			}
		}
		public void LoadItems(XmlNode scenarioNode, GameType type)
		{
			this.Clear();
			this._isSinglePlayer = (type == GameType.Singleplayer);
			int num = -1;
			XmlNode xmlNode = scenarioNode.SelectSingleNode(".//players");
			for (XmlNode xmlNode2 = xmlNode.FirstChild; xmlNode2 != null; xmlNode2 = xmlNode2.NextSibling)
			{
				// The slot index counts every players child, Independents included, so a slot's
				// index matches the node's position; nodes past the fourth are ignored.
				if (++num >= PlayersTable.MaxPlayersCount)
				{
					break;
				}
				// Independents get no row, and their slot stays empty.
				if (xmlNode2.Attributes["name"].Value != "Independents")
				{
					Transform child = base.transform.GetChild(num);
					child.GetComponent<Image>().raycastTarget = true;
					string str = (BuildConfiguration._gameVersion != GameVersion.Demo) ? "playerItemPrefab" : "playerDemoItemPrefab";
					GameObject gameObject = UnityHelper.CreatePrefab("mainMenu/" + str, child, null);
					PlayerTableItem component = gameObject.GetComponent<PlayerTableItem>();
					component.LoadFromXml(xmlNode2);
				}
			}
			// Single player makes only the first filled slot human; otherwise the first two.
			this.SetHumanPlayers((!this._isSinglePlayer) ? 2 : 1);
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
			XmlNode newChild = ownerDocument.CreateNode(XmlNodeType.Element, "startBonus", namespaceURI);
			XmlNode newChild2 = ownerDocument.CreateNode(XmlNodeType.Element, bonus.ToString().ToLower(), namespaceURI);
			newChild.AppendChild(newChild2);
			player.AppendChild(newChild);
		}
		private void AdaptHero(XmlNode node, string heroName)
		{
			// Only the first unit of type "randomHero" in an army child is replaced.
			foreach (XmlNode xmlNode in node)
			{
				if (!(xmlNode.Name != "army"))
				{
					foreach (XmlNode xmlNode2 in xmlNode)
					{
						if (xmlNode2.Name == "unit" && XmlHelper.GetAttr(xmlNode2, "type", null) == "randomHero")
						{
							XmlHelper.SetAttr(xmlNode2, "type", heroName);
							return;
						}
					}
				}
			}
		}
		public void Adapt(XmlNode playersNode)
		{
			// num counts computer players, to give them numbered names like "Computer I.",
			// "Computer II.".
			int num = 0;
			int num2 = -1;
			for (XmlNode xmlNode = playersNode.FirstChild; xmlNode != null; xmlNode = xmlNode.NextSibling)
			{
				// Walks the players nodes in the same order as LoadItems, so node index N matches
				// slot N.
				if (++num2 >= PlayersTable.MaxPlayersCount)
				{
					break;
				}
				if (xmlNode.Attributes["name"].Value != "Independents")
				{
					GameObject gameObject = base.transform.GetChild(num2).GetChild(0).gameObject;
					PlayerTableItem component = gameObject.GetComponent<PlayerTableItem>();
					string text = component._playerName;
					if (!component._isHuman)
					{
						text += string.Format(" {0}.", UnityHelper.ToRoman(++num));
					}
					XmlHelper.SetAttr(xmlNode, "name", text);
					XmlHelper.SetAttr(xmlNode, "faction", component._factionName);
					XmlHelper.SetAttr(xmlNode, "color", component._colorIndex.ToString());
					XmlHelper.SetAttr(xmlNode, "playerType", (!component._isHuman) ? "Computer" : "Human");
					string hero = component.GetHero();
					if (hero != "Random")
					{
						this.AdaptHero(xmlNode, hero);
					}
				}
			}
		}
		private bool IsColorUsed(int color)
		{
			foreach (Transform transform in base.transform)
			{
				if (transform.childCount != 0)
				{
					PlayerTableItem component = transform.GetChild(0).GetComponent<PlayerTableItem>();
					if (color == component._colorIndex)
					{
						return true;
					}
				}
			}
			return false;
		}
		private int GetNextColor(int actual)
		{
			// Colours cycle through 0 to 4, so 4 is followed by 0.
			return (actual != 4) ? (actual + 1) : 0;
		}
		public int FindNextColor(int index)
		{
			int num = index;
			// Moves to the next free colour; if every other colour is taken, the loop wraps back
			// to the current index and returns it.
			do
			{
				num = this.GetNextColor(num);
			}
			while (this.IsColorUsed(num) && num != index);
			return num;
		}
		public int GetHumanPlayersCount()
		{
			return this._humanPlayersCount;
		}
		public void UpdatePlayersCount()
		{
			this._humanPlayersCount = 0;
			foreach (Transform transform in base.transform)
			{
				if (transform.childCount != 0)
				{
					PlayerTableItem component = transform.GetChild(0).GetComponent<PlayerTableItem>();
					if (component._isHuman)
					{
						this._humanPlayersCount++;
					}
				}
			}
		}
		private void SetHumanPlayers(int count)
		{
			foreach (Transform transform in base.transform)
			{
				if (transform.childCount != 0)
				{
					PlayerTableItem component = transform.GetChild(0).GetComponent<PlayerTableItem>();
					// The first count filled slots become human and the rest computer; e.g. count
					// 2 with three players gives human, human, computer.
					component.SetControls(count > 0);
					count--;
				}
			}
		}
		public void RandomizePlayersOrder()
		{
			foreach (Transform transform in base.transform)
			{
				// Random.Range with ints excludes its upper bound, so the last index is never
				// drawn as a target.
				transform.SetSiblingIndex(UnityEngine.Random.Range(0, base.transform.childCount - 1));
			}
			// Moves empty slots to the end, so the filled slots come first.
			for (int i = base.transform.childCount - 1; i >= 0; i--)
			{
				Transform child = base.transform.GetChild(i);
				if (child.childCount == 0)
				{
					child.SetAsLastSibling();
				}
			}
		}
	}
}

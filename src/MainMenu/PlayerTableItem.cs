/*
 * One player's row in the setup table. It reads name, color, faction and control type from a
 * scenario player node and lets the user change them. Tapping the right half cycles the color, and
 * tapping the left half opens faction choice. In the full build, holding a human row in
 * multiplayer for 0.3 s opens name input. A faction change reloads the hero list with "Random"
 * first. A control change renames the row and makes the table recount humans. PlayersTable reads
 * the public fields back when the game starts.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MainMenu
{
	public class PlayerTableItem : DragAndDrop.Item, IPointerDownHandler, IEventSystemHandler, IPointerUpHandler, IPointerExitHandler
	{
		private Canvas _canvas;
		public PlayersTable _table;
		public Text _textName;
		public string _playerName;
		public Text _faction;
		public string _factionName;
		public int _colorIndex;
		public bool _isHuman;
		public Image _factionIcon;
		public Image _flag;
		public Image _background;
		public Image _controls;
		public TimedHint _hint;
		private bool _pointerValid;
		/// <summary>
		/// One-based slot number, used in the human player label and to decide which human takes
		/// the profile name.
		/// </summary>
		private int _playerIndex;
		public Image _heroImage;
		private List<string> _heroes = new List<string>();
		/// <summary>
		/// Position in _heroes. It is set to -1 on each faction change, so the following
		/// OnChangeHero lands on 0, "Random".
		/// </summary>
		private int _heroIndex;
		public string GetHero()
		{
			return this._heroes[this._heroIndex];
		}
		public override void Awake()
		{
			base.Awake();
			this._canvas = base.GetComponentInParent<Canvas>();
			// Rows sit inside a slot whose parent holds the PlayersTable, so the table is two
			// levels up.
			this._table = transform.parent.parent.GetComponent<PlayersTable>();
			// Gives this row its own material copy, so the SetColor calls tint only this flag.
			this._flag.material = new Material(this._flag.material);
		}
		public void LoadFromXml(XmlNode node)
		{
			this._background.raycastTarget = true;
			this._textName.gameObject.SetActive(true);
			this._playerName = XmlHelper.GetAttr(node, "name", null);
			this._colorIndex = XmlHelper.GetAttrInt(node, "color", 0);
			// A row in slot 0 gets player index 1.
			this._playerIndex = transform.parent.GetSiblingIndex() + 1;
			this._faction.gameObject.SetActive(true);
			this.OnChangeFaction(XmlHelper.GetAttr(node, "faction", null));
			if (BuildConfiguration._gameVersion == GameVersion.Demo)
			{
				// In the demo, this steps once past "Random" to the faction's first hero: index 0
				// becomes 1. With only "Random" in the list, 1 % 1 is 0, the index is unchanged
				// and the call returns.
				this.OnChangeHero();
			}
			// A missing playerType counts as Computer.
			this._isHuman = (XmlHelper.GetAttr(node, "playerType", "Computer") == "Human");
			this._controls.gameObject.SetActive(!this._table.IsSinglePlayer());
			// SetControls also renames the row, so the name read from the XML above is replaced
			// here.
			this.SetControls(this._isHuman);
		}
		private void OnChangeFaction(string faction)
		{
			this._factionName = faction;
			// The key is "$FACTION_" plus the faction string with its first character uppercased.
			this._faction.text = Localization.Get("$FACTION_" + UnityHelper.MakeUpperFirstChar(faction));
			this._factionIcon.sprite = (Resources.Load("icons/factions/" + faction, typeof(Sprite)) as Sprite);
			// Reapplies the color read in LoadFromXml, because that value has to reach the flag
			// after the faction loads.
			this._flag.material.SetColor("_redColor", FlagColor.GetColor(this._colorIndex));
			this._heroes.Clear();
			this._heroes = UnitStatsProvider.GetHeroNamesList(new Faction(faction));
			this._heroes.Insert(0, "Random");
			this._heroIndex = -1;
			this.OnChangeHero();
		}
		public void OnChangeName(string playerName)
		{
			this._textName.text = (this._playerName = playerName);
		}
		public void OnChangeColor()
		{
			this._colorIndex = this._table.FindNextColor(this._colorIndex);
			this._flag.material.SetColor("_redColor", FlagColor.GetColor(this._colorIndex));
		}
		public void OnChangeHero()
		{
			// Cycles with wraparound: with four entries, index 3 goes to 0. When the next index
			// equals the current one, the sprite and hint are left as they are.
			int nextIndex = (this._heroIndex + 1) % this._heroes.Count;
			if (nextIndex == this._heroIndex)
			{
				return;
			}
			this._heroIndex = nextIndex;
			string hero = this._heroes[this._heroIndex];
			// The icon path uses the hero name in lower case.
			this._heroImage.sprite = (Resources.Load("icons/units/" + hero.ToLower(), typeof(Sprite)) as Sprite);
			this._hint.SetText(hero);
		}
		public void OnChangeControls()
		{
			this.SetControls(!this._isHuman);
		}
		public void SetControls(bool isHuman)
		{
			this._isHuman = isHuman;
			// In single player, only slot 1's human takes the stored profile name. Other humans
			// get the "$PLAYER" text plus the slot number from ToRoman, and computers get the
			// computer label.
			if (isHuman && this._table.IsSinglePlayer() && this._playerIndex == 1)
			{
				this.OnChangeName(GameConfiguration.GetPlayerName());
			}
			else
			{
				this.OnChangeName(this._isHuman ? (Localization.Get("$PLAYER") + " " + UnityHelper.ToRoman(this._playerIndex) + ".") : Localization.Get("$COMPUTER_PLAYER"));
			}
			this.UpdateControls();
		}
		private void UpdateControls()
		{
			this._controls.sprite = UnityHelper.LoadSprite("icons/other/control_" + (this._isHuman ? "human" : "ai"));
			this._background.sprite = (this._isHuman ? this._table._redBackground : this._table._blueBackground);
			// Every control change makes the table recount humans, which SetupScenarioPage uses to
			// enable Start in multiplayer.
			this._table.UpdatePlayersCount();
		}
		/// <summary>
		/// Size is the rect size times the lossy scale, and the position is shifted back by the
		/// pivot. For example, a width of 200 at scale 1, pivot x 0.5 and position x 500 gives xMin
		/// 400.
		/// </summary>
		public static Rect RectTransformToScreenSpace(RectTransform transform)
		{
			Vector2 size = Vector2.Scale(transform.rect.size, transform.lossyScale);
			Rect result = new Rect(transform.position.x, transform.position.y, size.x, size.y);
			result.x -= transform.pivot.x * size.x;
			result.y -= (1f - transform.pivot.y) * size.y;
			return result;
		}
		public void OnClick()
		{
			Rect rect = PlayerTableItem.RectTransformToScreenSpace(transform as RectTransform);
			// Compares mouse x with the rect's midpoint: with xMin 400 and width 200, a tap beyond
			// x 500 cycles the color.
			bool rightHalf = Input.mousePosition.x > rect.xMin + rect.width * 0.5f;
			if (rightHalf)
			{
				this.OnChangeColor();
			}
			else
			{
				Modals.Open(FactionSelectionModal.Create(this._factionIcon.transform, delegate(string faction)
				{
					this.OnChangeFaction(faction);
				}));
			}
		}
		public void OnLongClick()
		{
			// Clearing the flag makes the following pointer-up skip OnClick, so a long press is
			// not also treated as a tap.
			this._pointerValid = false;
			Modals.Open(InputFieldWindow.Create(this._playerName, delegate(string name)
			{
				this.OnChangeName(name);
			}));
		}
		public virtual void OnPointerDown(PointerEventData pointerEventData)
		{
			if (BuildConfiguration._gameVersion == GameVersion.Demo)
			{
				return;
			}
			// Marks a press as started on this row; OnPointerUp acts only while this is still
			// true.
			this._pointerValid = true;
			if (!this._isHuman || this._table.IsSinglePlayer())
			{
				return;
			}
			// Schedules the long press by name. Releasing or leaving the row within 0.3 s cancels
			// it.
			base.Invoke("OnLongClick", 0.3f);
		}
		public virtual void OnPointerUp(PointerEventData pointerEventData)
		{
			if (!this._pointerValid)
			{
				return;
			}
			this._pointerValid = false;
			base.CancelInvoke("OnLongClick");
			if (BuildConfiguration._gameVersion == GameVersion.Full)
			{
				this.OnClick();
			}
		}
		public virtual void OnPointerExit(PointerEventData pointerEventData)
		{
			// Leaving the row drops both the pending long press and the tap.
			this._pointerValid = false;
			base.CancelInvoke("OnLongClick");
		}
	}
}

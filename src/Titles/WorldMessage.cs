/*
 * A message variant that tints a bookmark with the player's colour and widens its background to
 * fit the text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Titles
{
    public class WorldMessage : Message
    {
        public Image _bookmark;

        public RectTransform _background;

        public override void Load(string text, PlayerController player, Transform eventLocation)
        {
            base.Load(text, player, eventLocation);
            if (player)
            {
                _bookmark.color = player.GetColor();
            }
        }

        public void Start()
        {
            // CreateMessage calls Load right after creating the object, and Start runs later, so
            // preferredWidth measures the loaded text. Half of that width is added.
            _background.sizeDelta += new Vector2(_text.preferredWidth / 2f, 0f);
        }
    }
}

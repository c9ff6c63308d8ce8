using System.Collections.Generic;

namespace Tutorial
{
    /// <summary>
    /// What one tutorial step shows: the hex to focus (null for none), and string attributes such
    /// as "target" (the focus type, "none" unless set), "text" and the "ui" pointer position.
    /// </summary>
    public class FocusProperties
    {
        public Dictionary<string, string> _attributes = new Dictionary<string, string>();
        public HexagonController _hex;
        public CallbackWindow.Callback _callback;

        public FocusProperties(HexagonController hex, string text = null)
        {
            _hex = hex;
            _attributes["target"] = FocusType.NONE.ToString().ToLower();
            _attributes["text"] = text;
        }
    }
}

namespace Town
{
    /// <summary>
    /// Something that can be bought for the hero.
    /// </summary>
    public class Item
    {
        public string _name;
        public int _gold;
        protected string _title;

        public Item() {}
        /// <summary>
        /// Copy constructor copying name, title and gold.
        /// </summary>
        public Item(Item i) {
            _name  = i._name;
            _title = i._title;
            _gold  = i._gold;
        }

        public string GetTitle() {
            return Localization.Get(_title);
        }
    }
}

/*
 * A buyable unit offer copied from UnitStats, with current and maximum production both starting at
 * 2.
 */
namespace Town
{
    /// <summary>
    /// Fighter that can be bought from the mages.
    /// </summary>
	public class Unit : Item
    {
        public string   _faction;
        public int      _level;
        public int      _production;
        public int      _productionMax;

        public Unit(UnitStats stats) {
            _name  = stats.Name;
            _faction = stats.UnitFaction;
            _title = stats.GetTitleKey();
            _level = stats.Level;
            _gold  = stats._goldCost;
            _productionMax = _production = 2;
        }

        /// <summary>
        /// Only a level equal to _level counts, and both values grow together; for example, 2/2
        /// becomes 3/3.
        /// </summary>
        public void IncreaseProduction(int level) {
            if (level != _level) return;
            _production++;
            _productionMax++;
        }
	}
}

/*
 * World map resource panel that adds two pop-ups breaking down gold and mana income on top of the
 * base panel's per-frame resource texts. Each pop-up is an Income wrapping an Animator with
 * "Shown" and "Hidden" states. The OnShow handlers fill a pop-up from the current player and
 * toggle it, and Update closes it six seconds after it opened.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldResourcesPanel : ResourcesPanel
{
    public GameObject _goldIncomeObject;
    public GameObject _manaIncomeObject;

    GoldIncome _goldIncome;
    ManaIncome _manaIncome;

    class Income
    {
        private Animator _animator;

        /// <summary>
        /// Time the pop-up was opened; 0 means no automatic close is pending.
        /// </summary>
        private float _startTime;
        private float _interval = 6.0f;

        public Income(GameObject income)
        {
            _animator = income.GetComponent<Animator>();
        }

        public void Show()
        {
            // The state is read once, so when the pop-up is shown, Hide fires and the later check
            // still sees "Shown" and returns; a second click therefore closes it. During a
            // transition neither state matches and the call does nothing.
            var state = _animator.GetCurrentAnimatorStateInfo(0);
            if (state.IsName("Shown"))
                Hide();

            if (!state.IsName("Hidden"))
                return;

            _animator.SetTrigger("Show");
            _startTime = Time.time;
        }

        public void Hide()
        {
            if (!_animator.GetCurrentAnimatorStateInfo(0).IsName("Shown"))
                return;

            _animator.SetTrigger("Hide");
            _startTime = 0.0f;
        }

        public void Update()
        {
            // With the 6 second interval, a pop-up opened at time 20 closes on the first Update
            // after 26.
            if (_startTime > 0.0f && _startTime + _interval < Time.time)
                Hide();
        }
    }

    class GoldIncome : Income
    {
        Text _towns;
        Text _mines;
        Text _armies;
        Text _sum;

        public GoldIncome(GameObject income): base(income)
        {
            _towns = income.transform.Find("towns/value").GetComponent<Text>();
            _mines = income.transform.Find("mines/value").GetComponent<Text>();
            _armies = income.transform.Find("armies/value").GetComponent<Text>();
            _sum = income.transform.Find("sum").GetComponent<Text>();
        }

        public void Set(PlayerController player)
        {
            // The towns figure adds base income to city income.
            _towns.text = (player.IncomeBase(ResourceType.GOLD) + player.IncomeCities(ResourceType.GOLD)).ToString();
            _mines.text = player.IncomeMines(ResourceType.GOLD).ToString();
            _armies.text = player.IncomeUnits(ResourceType.GOLD).ToString();

            int income = player.Income(ResourceType.GOLD);
            // Positive income gets a "+" and a green multiplied by 0.7, which in Unity's Color
            // also lowers alpha. Zero or negative income shows red, with negatives keeping their
            // minus sign.
            _sum.text = (income > 0 ? "+" : string.Empty) + income.ToString();
            _sum.color = income > 0 ? Config.Colors.Green * 0.7f : Config.Colors.Red;
        }
    }

    class ManaIncome : Income
    {
        Text _towns;
        Text _mines;

        public ManaIncome(GameObject income): base(income)
        {
            _towns = income.transform.Find("towns/value").GetComponent<Text>();
            _mines = income.transform.Find("mines/value").GetComponent<Text>();
        }

        public void Set(PlayerController player)
        {
            _towns.text = (player.IncomeBase(ResourceType.MANA) + player.IncomeCities(ResourceType.MANA)).ToString();
            _mines.text = player.IncomeMines(ResourceType.MANA).ToString();
        }
    }

    public override void Awake()
    {
        base.Awake();

        // Both income objects must be assigned; their child texts are looked up once, here.
        _goldIncome = new GoldIncome(_goldIncomeObject);
        _manaIncome = new ManaIncome(_manaIncomeObject);
    }

    public void OnShowGoldIncome()
    {
        // Values are read when the pop-up opens and are not refreshed while it stays up.
        _goldIncome.Set(_gui.CurrentPlayer());
        _goldIncome.Show();
    }

    public void OnShowManaIncome()
    {
        _manaIncome.Set(_gui.CurrentPlayer());
        _manaIncome.Show();
    }

    public override void Update()
    {
        base.Update();

        // The auto-close timers advance only while this panel updates.
        _goldIncome.Update();
        _manaIncome.Update();
    }
}

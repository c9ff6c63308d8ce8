using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// Root of the arena scene: loads the game from GameConfiguration._mapNode, keeps the turn order of
/// the players and switches between the world map and the battle map.
/// </summary>
public class GameController : MonoBehaviour
{
    private static GameController _instance;

    public WorldUIController _worldUI;
    public BattleUIController _battleUI;
    public PlayersController _players;
    public MainInputController _inputController;
    public bool _debugMode;

    /// <summary>
    /// The interface in use: the world UI, or the battle UI while a battle runs.
    /// </summary>
    public GameUIController _ui;

    private string _mapName;
    private WorldState _worldState;
    private List<ITutorialListener> _listeners = new List<ITutorialListener>();

    public PlayersController Players { get { return _players; } }

    public static GameController GetInstance()
    {
        return _instance;
    }

    private void Awake()
    {
        // Set before any player loads, because player Awake code (TutorialPlayer) already asks for
        // the instance.
        _instance = this;
        _ui = _worldUI;
    }

    private void Start()
    {
        XmlNode root = GameConfiguration._mapNode;
        WorldMapController map = _worldUI._playground as WorldMapController;
        _mapName = XmlHelper.GetAttr(root, "name", string.Empty);
        // The map goes first, because the players' objects are placed on its hexes.
        map.Deserialize(root.SelectSingleNode("map"));
        _players.Deserialize(root.SelectSingleNode("players"), map);
        _players.SetVisibility(map);
        _worldUI.SetRound(XmlHelper.GetAttrInt(root, "round", 1));

        _battleUI.Deactivate();
        _worldUI.Activate();
        _inputController.SetUIController(_worldUI);

        // Only a save carries the round; a scenario starts a new game.
        if (XmlHelper.HasAttr(root, "round"))
        {
            _worldUI.OnLoadGame();
        }
        else
        {
            _worldUI.OnNewGame();
            foreach (PlayerController player in _players)
            {
                player.OnNewGame();
            }
        }
        if (GameConfiguration._gameType == GameType.Tutorial)
        {
            TutorialController.Create(this);
        }
        foreach (ITutorialListener listener in _listeners)
        {
            listener.OnNewGame();
        }

        PlayerController first = FirstPlayer();
        _worldUI.SetPlayer(first);
        _worldUI.NewTurn(first);
    }

    public void AddListener(ITutorialListener listener)
    {
        _listeners.Add(listener);
    }

    public PlayerController GetIndependents()
    {
        return _players._independents;
    }

    public PlayerController FirstPlayer()
    {
        return NextPlayer(null);
    }

    /// <summary>
    /// The next player after current in the players' order, wrapping around. The independents and
    /// defeated players never get a turn; null current gives the first player.
    /// </summary>
    public PlayerController NextPlayer(PlayerController current)
    {
        int start = current ? current.transform.GetSiblingIndex() + 1 : 0;
        for (int i = 0; i < _players.Count; i++)
        {
            PlayerController player = _players.Player((start + i) % _players.Count);
            if (!player.IsIndependents() && player.IsAlive())
            {
                return player;
            }
        }
        return null;
    }

    /// <summary>
    /// Writes the root the arena loads: the map name, the round and the date, then the players and
    /// the world map.
    /// </summary>
    public void SaveGame(string path)
    {
        Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
        using (XmlWriter writer = XmlWriter.Create(path, new XmlWriterSettings { Indent = true }))
        {
            writer.WriteStartElement("worldMap");
            writer.WriteAttributeString("name", _mapName);
            writer.WriteAttributeString("round", _worldUI.GetRound().ToString());
            writer.WriteAttributeString("date", DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
            _players.Serialize(writer);
            _worldUI._playground.Serialize(writer);
            writer.WriteEndElement();
        }
    }

    public void StartBattle(ArmyController attacker, ArmyController defender)
    {
        _worldState = _worldUI.StoreState();
        _worldUI.Deactivate();
        foreach (PlayerController player in _players)
        {
            player.ToBattle();
        }

        // Every battle gets a fresh map, so no heights or corpses of an earlier battle stay on it.
        MapController map = _battleUI._playground;
        map.gameObject.SetActive(true);
        map.Generate(14, 20);
        TownController town = defender.GetTown();
        if (town)
        {
            defender.GetOwner().BuildFortification(town, map);
        }

        _ui = _battleUI;
        _battleUI.StartBattle(attacker, defender);
        _inputController.SetUIController(_battleUI);
        _battleUI.Activate();
    }

    public void EndBattle(ArmyController attacker, ArmyController defender)
    {
        _battleUI.Clear();
        _battleUI.Deactivate();
        foreach (PlayerController player in _players)
        {
            player.ToMap();
        }

        _ui = _worldUI;
        _worldUI.Activate();
        _inputController.SetUIController(_worldUI);
        _worldUI.RestoreState(_worldState);
        OnBattleEnd(attacker, defender);
        _worldUI.Refresh();
    }

    /// <summary>
    /// Pays the winner the loser's loot and experience, tells human sides the result and clears the
    /// dead from both armies.
    /// </summary>
    public void OnBattleEnd(ArmyController attacker, ArmyController defender)
    {
        ArmyController winner = attacker.IsDead() ? defender : attacker;
        ArmyController loser = winner == attacker ? defender : attacker;
        // The loot is taken before RemoveDeadUnits destroys the loser, and the windows are made
        // while the dead still fill their slots.
        Reward reward = loser.GetReward();
        int experience = loser.GetExperinceForAllUnits();
        HumanPlayer human = winner.GetOwner() as HumanPlayer;
        if (human)
        {
            human.AddEvent(BattleVictoryWindow.Create(winner, loser, reward, experience));
        }
        human = loser.GetOwner() as HumanPlayer;
        if (human)
        {
            human.AddEvent(BattleDefeatWindow.Create(loser, winner));
        }

        winner.AddReward(reward);
        // Experience is split among living heroes, so an army without one gets none.
        UnitStats hero = winner.GetHero();
        if (hero != null && !hero.IsDead())
        {
            winner.AddExperince(experience);
        }
        attacker.RemoveDeadUnits();
        defender.RemoveDeadUnits();
    }
}

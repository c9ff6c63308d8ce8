/*
 * Handles a human player by buffering news messages and event windows while it is not the current
 * world-turn player, then playing them back when BeginWorldTurn calls Announce. Event windows are
 * modal and shown one at a time. _announcingEvent holds back the queue until a window's callback
 * clears it and calls Announce again. Plain messages go through TitleManager, and each one
 * schedules the next after 0.1 s. A tutorial listener hears about the player's own battle turns
 * and the return to the map.
 */
using UnityEngine;
using System.Collections.Generic;

public class HumanPlayer : PlayerController
{
    bool _isCurrent;
    bool _announcingEvent;
    public HexagonController _lastSelectedHex;

    ITutorialListener _tutorialListener;

    struct Message {
        public string _text;
        public PlayerController _player;
        public Transform _transform;

        public Message(string text, PlayerController player, Transform transform) {
            _text = text;
            _player = player;
            _transform = transform;
        }
    }

    Queue<Message> _news = new Queue<Message>();
    Queue<CallbackWindow> _events = new Queue<CallbackWindow>();

    public void StoreSelectedArmy(GameObject army) { _lastSelectedArmy = army; }
    public GameObject RestoreSelectedArmy() { return _lastSelectedArmy; }

    public void AddListener(ITutorialListener listener)
    {
        // Only one listener is kept; a later call replaces it.
        _tutorialListener = listener;
    }

    void Announce(Message message)
    {
        TitleManager.CreateMessage(message._text, message._player, message._transform);
        // Calls the parameterless Announce after 0.1 s, which takes the next queued item, so a
        // backlog drains one message per tick.
        Invoke("Announce", 0.1f);
    }

    void AnnounceEvent(CallbackWindow window)
    {
        _announcingEvent = true;

        window.gameObject.SetActive(true);
        // Closing the window clears the flag and resumes the queue.
        window.SetCallback(delegate
        {
            _announcingEvent = false;
            Announce();
        });

        Modals.Open(window);
    }

    public void Announce()
    {
        // While an event window is open, nothing else is shown and both queues wait.
        if (_announcingEvent) return;

        if (_events.Count > 0)
        {
            AnnounceEvent(_events.Dequeue());
        }

        // This check does not depend on the event branch, so one news message can still appear
        // alongside a newly opened window.
        if (_news.Count > 0)
        {
            Announce(_news.Dequeue());
        }
    }

    public override void AddGold(int gold)
    {
        base.AddGold(gold);
        // Each gold gain also shows an income popup, but only while this player is current.
        AddIncomeNews(ResourceType.GOLD, gold, false);
    }

    public void AddEvent(CallbackWindow window)
    {
        // A window is shown at once only when this player is current and no other window is open.
        // Otherwise it is hidden and queued.
        if (_isCurrent && !_announcingEvent)
        {
            AnnounceEvent(window);
        }
        else
        {
            window.gameObject.SetActive(false);
            _events.Enqueue(window);
        }
    }

    public override void AddNews(string news, PlayerController player, Transform parent)
    {
        Message msg = new Message(news, player, parent);

        if (_isCurrent)
        {
            Announce(msg);
        }
        else
        {
            _news.Enqueue(msg);
        }
    }

    public override void AddIncomeNews(ResourceType type, int value, bool isDaily)
    {
        if (_isCurrent)
        {
            // Income messages are not queued; they are dropped when this player is not current.
            WorldTitleManager.CreateResourceMessage(type, value, isDaily);
        }
    }

    public override void OnNewGame()
    {
        base.OnNewGame();
    }

    public override void NewWorldTurn()
    {
        base.NewWorldTurn();
        _isCurrent = true;
    }

    public override void NewBattleTurn(PlayerController player)
    {
        base.NewBattleTurn(player);

        // Fires only for this player's own battle turn.
        if (_tutorialListener != null && player == this)
        {
            _tutorialListener.OnNewBattleTurn();
        }
    }

    public override void ToMap()
    {
        base.ToMap();

        if (_tutorialListener != null)
        {
            _tutorialListener.OnReturnFromBattle();
        }
    }

    public void BeginWorldTurn()
    {
        Announce();
    }

    public override void EndWorldTurn()
    {
        base.EndWorldTurn();
        // Once cleared, later news and events are queued until the next NewWorldTurn.
        _isCurrent = false;
    }
}

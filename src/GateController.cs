/*
 * Implements a gate that opens on its owner's turn by leaving its hex, and closes again at the end
 * of that turn once its hex and blocked neighbours are free. Only units of the same owner may pass
 * through it. GateProxy objects stand in for the gate elsewhere and forward damage, stats and
 * animations to it, and the gate removes them when it dies.
 */
using UnityEngine;

class GateProxy : BattleUnitController
{
    private GateController _master;

    public static GateProxy Create(GateController master)
    {
        // The proxy is a child of the gate and shares its model and stats, so hits on the proxy
        // show on the gate itself.
        GateProxy proxy = UnityHelper.CreateObject<GateProxy>(master.transform, "gateProxy");
        proxy._master = master;
        proxy._model = master.GetModel();
        proxy._stats = master._stats;

        return proxy;
    }

    public override bool Damage(int damage)
    {
        return _master.Damage(damage);
    }

    public override UnitStats GetUnitStats()
    {
        return _master.GetUnitStats();
    }

    public override void PlayHitted()
    {
        _master.PlayHitted();
    }

    public override void PlayDeath() {
        _master.PlayDeath();
    }

    public override void PlayRessurect()
    {
        _master.PlayRessurect();
    }

    public override void TurnToDirection(Vector3 direction)
    {
        _master.TurnToDirection(direction);
    }
}

class GateController : FortificationController
{
    HexagonController _lastHex = null;

	public void Awake()
    {
        _animator = GetComponent<Animator>();
        _model = gameObject;
	}
    
    /// <summary>
    /// Calls forwarded from proxies also end here, which keeps the rotation that IsGateEmpty uses
    /// to turn the blocked fields.
    /// </summary>
    public override void TurnToDirection(Vector3 direction)
    {
        /* Do nothing this object should have no rotation */
        return;
    }

    public override bool CanPassThrough(MovingUnitController unit)
    {
        /* only our petrify on the eyes of oponent */        
        OwnedObjectController ownedObj = unit != null ? unit.GetComponent<OwnedObjectController>() : null;
        // A null unit or one without an owner component is blocked.
        if (ownedObj != null && ownedObj.GetOwner() == GetOwner())
            return true;

        return false;
    }

    public override GameObjectController CreateProxy()
    {
        return GateProxy.Create(this);
    }

    public override void PlayHitted()
    {
        base.PlayHitted();
        AudioManager.Play(AudioSound.GateBreak);
    }

    public override void PlayDeath()
    {
        base.PlayDeath();

        // Proxies are removed before the explosion so nothing keeps forwarding to a dead gate. The
        // smoke effect is widened in x and z and removed after 3 seconds.
        ClearProxies();

        AudioManager.Play(AudioSound.GateBreak);

        GameObject fxPrefab = UnityHelper.CreatePrefab("fx/explosion/explosionSmokePrefab", transform);
        fxPrefab.transform.localPosition = Vector3.zero;
        fxPrefab.transform.localScale = new Vector3(1.3f, 1, 1.3f);
        Destroy(fxPrefab, 3);
    }

    private bool IsGateEmpty()
    {
        // A gate that never stood on a hex has nowhere to close onto.
        if (_lastHex == null)
            return false;

        if (_lastHex.OccupiedBy != null && _lastHex.OccupiedBy != this)
            return false;

        var blockedFields = GetBlockedFields();
        foreach(var coords in blockedFields)
        {
            // Each blocked offset is turned by the gate's y rotation, added to the gate's hex in
            // cube coordinates and converted back to offset coordinates. Any occupant other than
            // the gate on one of those hexes keeps it open.
            var blockedCoords = MapController.RotateCubeRight(coords, (int)transform.localRotation.eulerAngles.y);

            var offsetCoords = MapController.OffsetToCube(_lastHex.GetX(), _lastHex.GetY());
            var finalCoords = offsetCoords + blockedCoords;
            var finalOffset = MapController.CubeToOffset(finalCoords);

            var map = _lastHex.GetMap();
            var blockedHex = map.GetHex(finalOffset);
            if (blockedHex.OccupiedBy != null && blockedHex.OccupiedBy != this)
                return false;
        }

        return true;
    }

    public override void OnNewTurn(PlayerController player)
    {
        if (IsDead())
            return;

        if (player == GetOwner())
        {
            _animator.ResetTrigger("Close");
            _animator.SetTrigger("Open");

            // Leaving the field frees the hex for passage; _lastHex still remembers it.
            SetField(null, false);
        }

        base.OnNewTurn(player);
    }

    public override void EndTurn(PlayerController player)
    {
        // Closing happens only when its owner's turn ends, the gate is alive and its whole area is
        // empty. The gate then reoccupies its remembered hex before the close animation.
        if (!IsDead() && player == GetOwner() && IsGateEmpty())
        {
            /* close the gate after the enemy leaves*/
            SetField(_lastHex.gameObject, false);
            _animator.ResetTrigger("Open");
            GetComponent<Animator>().SetTrigger("Close");
        }

        base.EndTurn(player);
    }

    public override bool SetField(GameObject hexagon, bool ignoreMovingOn = false)
    {
        //remember last hex, so later we will be able to close the gate
        bool res = base.SetField(hexagon, ignoreMovingOn);
        // A null hex leaves _lastHex untouched, so an opened gate still knows where to close.
        if (Hex != null)
            _lastHex = Hex;
        return res;
    }

    private void Update()
    {
        // The O, C and H keys play the gate's animations only in debug mode.
        if (!GameController.GetInstance()._debugMode)
            return;
        if(Input.GetKeyDown(KeyCode.O))
            GetComponent<Animator>().SetTrigger("Open");
        if (Input.GetKeyDown(KeyCode.C))
            GetComponent<Animator>().SetTrigger("Close");

        if (Input.GetKeyDown(KeyCode.H))
            GetComponent<Animator>().SetTrigger("Hitted");
    }
}

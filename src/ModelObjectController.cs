/*
 * Holds a unit's visual model as a child object, keeps a reference to its animator, and turns the
 * model on the horizontal plane.
 */
using UnityEngine;

public class ModelObjectController : OwnedObjectController {

    protected GameObject _model;
    protected Animator _animator;
    
    public Animator Animator {
        get { return _animator; }
    }
    
    public void SetModel(GameObject model) {
        var rot = Quaternion.identity;
        // The old model's rotation is carried over, so replacing a model keeps the unit's facing.
        if (_model) {
            rot = _model.transform.localRotation;
            Destroy(_model);
        }
        _model = model;
        model.transform.parent = transform;
        _model.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        _model.transform.localRotation = rot;
        _animator = _model.GetComponent<Animator>();
    }
    
    public void SetModel(string faction, string type) {
        // Any type starting with "random" loads from the "random" folder; for example, faction "f"
        // and type "t" give "units/f/tModel".
        if (type.StartsWith("random"))
            faction = "random";
        var path = "units/" + faction + "/" + type + "Model";
        var model = UnityHelper.CreatePrefab(path, transform, null).gameObject;
        SetModel(model);
    }
    
    public void TurnToDirection(GameObject target) {
        TurnToDirection(transform.position - target.transform.position);
    }

    public virtual void TurnToDirection(Vector3 direction) {
        if (_model == null)
            return;
        // Height is dropped before normalizing, and the negated direction makes the model face the
        // target passed to the GameObject overload.
        direction = Vector3.Normalize(new Vector3(direction.x, 0.0f, direction.z));
        _model.transform.localRotation = Quaternion.LookRotation(-direction, Vector3.up);
    }
}

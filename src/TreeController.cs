/*
 * TreeController gives a world-map tree a random look for its type. It instantiates a prefab
 * variant, copies that prefab's mesh and name onto itself, destroys the temporary instance and
 * applies a uniform scale.
 */
using UnityEngine;

public class TreeController : EnvironmentController 
{
  public Type _name;

  public TreeController()
  {
  }

  public void Randomize(float scale)
  {
    int prefabsCount = GetPrefabsCount();
    // The integer Random.Range excludes its maximum, so this picks 1..9 for pines and 1..3 for the
    // other types.
    int treeIndex    = Random.Range(1, prefabsCount + 1);
    string prefabName  = GetPrefabName(treeIndex);
    GameObject tree = UnityHelper.CreatePrefab("worldMap/environment/" + prefabName, null, prefabName);

    // A type with no prefab variants (the deciduous tree) keeps its own mesh and name.
    if (tree != null)
    {
      MeshFilter fromMesh = tree.GetComponent<MeshFilter>();
      MeshFilter toMesh   = gameObject.GetComponent<MeshFilter>();
      toMesh.mesh  = fromMesh.mesh;
      name = tree.name;

      // The temporary instance served only as a mesh source.
      Destroy(tree);
    }

    transform.localScale = new Vector3(scale, scale, scale);
  }

  private int GetPrefabsCount()
  {
    return (_name == Type.PINE) ? 9 : 3;
  }

  private string GetPrefabName(int index)
  {
    if (_name == Type.PINE)
    {
      return "pineTree" + index + "Prefab";
    }
    if (_name == Type.PALM)
    {
      return "palmTree" + index + "Prefab";
    }
    if (_name == Type.MARSCH)
    {
      return "marschTree" + index + "Prefab";
    }
    return null;
  }

  public enum Type
  {
    PINE,
    DECIDOUS,
    PALM,
    MARSCH
  }
}

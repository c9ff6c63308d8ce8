/*
 * WorldFrame fits the map's curb and edge meshes to the map size. It enlarges their bounds, gives
 * each a copy of its material, and passes the width and height to the shader. The curb texture
 * repeats once per four units of width.
 */
using UnityEngine;

public class WorldFrame : MonoBehaviour 
{
  [SerializeField]
  private GameObject _curb;
  [SerializeField]
  private GameObject _edge;

  public WorldFrame()
  {
  }

  public void Adapt(Vector2 size)
  {
    // For example, a width of 30 gives Floor(7.5), so the curb texture repeats 7 times.
    float curbTiling = Mathf.Floor(size.x / 4);
    AdaptObject(_curb, size, curbTiling);
    AdaptObject(_edge, size);
  }

  private void AdaptObject(GameObject obj, Vector2 size, float tiling = 1.0f)
  {    
    // The bounds span twice the map size on each axis, so the whole frame counts as inside them
    // for culling.
    Bounds bounds = new Bounds(new Vector3(0, 0, 0), new Vector3(size.x, 1, size.y) * 2);
    MeshFilter meshFilter = obj.GetComponent<MeshFilter>();
    meshFilter.mesh.bounds = bounds;
    MeshRenderer meshRenderer = obj.GetComponent<MeshRenderer>();
    // Working on a new material copy keeps these shader values from being written to the original
    // material.
    meshRenderer.material = new Material(meshRenderer.material);
    meshRenderer.material.SetFloat("_Width", size.x);
    meshRenderer.material.SetFloat("_Height", size.y);
    meshRenderer.material.mainTextureScale = new Vector2(tiling, 1);
  }

}

/*
 * Paints terrain types as colors into a texture stretched over a flat quad, and saves that texture
 * in XML as one terrain index per pixel. Start builds the unit quad and the color table. Create
 * then sizes the object and allocates a texture with _subdivision pixels per grid cell, filled
 * with the first terrain. Painting, Serialize and Deserialize all need that texture, so Create
 * must run first. When saving, colors are turned back into indices by the closest match.
 */
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

public class TerrainControllerOld : MonoBehaviour
{
    /**************
     * Variables:
     *************/
    public Material _material;
    public Texture2D _texture;
    public Color[] _terrains;

    private static int _subdivision = 3;

    /**************
     * Public:
     *************/
    private void Start()
    {
        // create plane
        MeshFilter meshFilter = (MeshFilter)gameObject.AddComponent(typeof(MeshFilter));
        meshFilter.mesh = CreateMesh();
        gameObject.AddComponent(typeof(MeshRenderer));
        GetComponent<Renderer>().material = _material;

        // create color map
        _terrains = new Color[5];
        // Each assigned terrain owns one full channel: 0 is red, 1 is green, 2 is blue and 4 is
        // alpha.
        _terrains[0] = new Color(1.0f, 0.0f, 0.0f, 0.0f);
        _terrains[1] = new Color(0.0f, 1.0f, 0.0f, 0.0f);
        _terrains[2] = new Color(0.0f, 0.0f, 1.0f, 0.0f);
        _terrains[4] = new Color(0.0f, 0.0f, 0.0f, 1.0f);
    }

    private Mesh CreateMesh()
    {
        Mesh mesh = new Mesh();

        mesh.vertices = new Vector3[] {
            new Vector3 { x = 0, y = 0, z = 0 },
            new Vector3 { x = 1, y = 0, z = 0 },
            new Vector3 { x = 1, y = 0, z = 1 },
            new Vector3 { x = 0, y = 0, z = 1}
        };

        mesh.uv = new Vector2[] {
            new Vector2 { x = 0, y = 0},
            new Vector2 { x = 1, y = 0},
            new Vector2 { x = 1, y = 1},
            new Vector2 { x = 0, y = 1}
        };

        mesh.triangles = new int[] { 0, 2, 1, 0, 3, 2 };

        mesh.RecalculateNormals();
        return mesh;
    }

    public void Create(int width, int height, float gridOffsetX, float gridOffsetY)
    {
        // set transform
        transform.localScale = new Vector3(gridOffsetX * (width + 0.5f), 1.0f, gridOffsetY * (height + 0.5f));

        // create texture
        _texture = new Texture2D(width * _subdivision, height * _subdivision, TextureFormat.ARGB32, false);
        _texture.filterMode = FilterMode.Bilinear;
        // Clamp keeps bilinear filtering from blending opposite edges of the texture together.
        _texture.wrapMode = TextureWrapMode.Clamp;
        for (int x = 0; x < _texture.width; ++x)
            for (int y = 0; y < _texture.height; ++y)
                _texture.SetPixel(x, y, _terrains[0]);
        _texture.Apply();
        _material.mainTexture = _texture;
    }

    public void Clear()
    {
        if (!!_texture)
            DestroyImmediate(_texture, true);
    }

    public void PaintTerrain(float xRelative, float yRelative, TerrainType type, int brushSize)
    {
        // Relative coordinates from 0 to 1 map to pixels: 0.5 on a 30-pixel-wide texture is pixel
        // 15.
        int xPixel = (int)(xRelative * _texture.width);
        int yPixel = (int)(yRelative * _texture.height);
        Color color = _terrains[(int)type];
        bool dirty = false;
        // The painted square is 2*brushSize-1 pixels on each side, centered on the hit pixel. Size
        // 1 paints one pixel, and size 2 paints a 3x3 block.
        for (int x = -(brushSize-1); x < brushSize; ++x)
            for (int y = -(brushSize - 1); y < brushSize; ++y)
            {
                if (_texture.GetPixel(xPixel + x, yPixel + y) != color)
                {
                    _texture.SetPixel(xPixel + x, yPixel + y, color);
                    dirty = true;
                }
            }

        // Apply uploads the texture, so it runs only when at least one pixel actually changed.
        if (dirty)
            _texture.Apply();
    }

    private float ColorDistance(Color from, Color to)
    {
        Color colorDiff = from - to;
        return Mathf.Abs(colorDiff.r) + Mathf.Abs(colorDiff.g) + Mathf.Abs(colorDiff.b) + Mathf.Abs(colorDiff.a);
    }

    private int GetTypeFromColor(Color color)
    {
        for (int i = 0; i < 5; ++i)
        {
            // The distance is the sum of absolute channel differences, and the 0.01 limit absorbs
            // small rounding in stored colors. A color that matches no entry yields -1.
            if (ColorDistance(_terrains[i], color) < 0.01)
                return i;
        }
        return -1;
    }

    private string SerializeTexture(Texture2D texture)
    {
        string text = string.Empty;
        for (int y = 0; y < texture.height; ++y)
            for (int x = 0; x < texture.width; ++x)
                text += GetTypeFromColor(_texture.GetPixel(x, y)).ToString() + ",";
        // Rows are written bottom-up with x changing fastest, and the trailing comma is cut
        // afterwards. A 2x1 texture of the first terrain gives 0,0.
        text = text.Substring(0, text.Length - 1);
        return text;
    }

    private void DeserializeTexture(Texture2D texture, string valuesString)
    {
        var values = valuesString.Split(',');
        for (int y = 0; y < texture.height; ++y)
            for (int x = 0; x < texture.width; ++x)
            {
                // The index x + y*width reads the values in the same order SerializeTexture wrote
                // them.
                int value = int.Parse(values[x + y * texture.width]);
                texture.SetPixel(x, y, _terrains[value]);
            }

        texture.Apply();
    }

    public void Serialize(XmlWriter writer)
    {
        if (_texture == null)
            return;
        writer.WriteStartElement("terrain");
        writer.WriteAttributeString("subdivision", _subdivision.ToString());
        writer.WriteElementString("values", SerializeTexture(_texture));
        writer.WriteEndElement();
    }

    public void Deserialize(XmlNode node)
    {
        int subdivison = XmlHelper.GetAttrInt(node, "subdivision", 3);
        DeserializeTexture(_texture, node.SelectSingleNode("values").InnerText);
    }
}

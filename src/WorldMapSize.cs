using UnityEngine;

public class WorldMapSize
{
  private int _width;
  private int _height;
  private Enum _size;

  /// <summary>
  /// Preset sizes are square: S 28, M 48, L 64, XL 80.
  /// </summary>
  public WorldMapSize(Enum size)
  {
    _size = size;
    if (size == Enum.S)
    {
      _width  = 28;
      _height = 28;
    }
    else if (size == Enum.M)
    {
      _width  = 48;
      _height = 48;
    }
    else if (size == Enum.L)
    {
      _width  = 64;
      _height = 64;
    }
    else if (size == Enum.XL)
    {
      _width  = 80;
      _height = 80;
    }
  }

  /// <summary>
  /// The size class comes from the larger side: up to 32 is S, up to 48 M, up to 64 L, above it XL.
  /// For example, 40x30 is M.
  /// </summary>
  public WorldMapSize(int width, int height)
  {
    _width  = width;
    _height = height;

    int maximum = Mathf.Max(_width, _height);
    if (maximum <= 32)
    {
      _size = Enum.S;
    }
    else if (maximum <= 48)
    {
      _size = Enum.M;
    }
    else if (maximum <= 64)
    {
      _size = Enum.L;
    }
    else
    {
      _size = Enum.XL;
    }
  }

  public int getWidth()
  {
    return _width;
  }

  public int getHeight()
  {
    return _height;
  }

  public string getSize()
  {
    if (_size == Enum.S)
      return "S";
    if (_size == Enum.M)
      return "M";
    if (_size == Enum.L)
      return "L";
    if (_size == Enum.XL)
      return "XL";
    // Any value outside the enum gives an empty string.
    return string.Empty;
  }

  public enum Enum
  {
    S,
    M,
    L,
    XL,
  }
}

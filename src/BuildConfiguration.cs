/*
 * Keeps fixed build settings in static fields. Only the bundle version is exposed, through
 * GetBundleVersion.
 */
using UnityEngine;

public class BuildConfiguration : MonoBehaviour
{
	static string _productName = "Heroes of Flatlandia";
	static string _companyName = "MiroTo";
	static string _packageName = "com.MiroTo.HeroesOfFlatlandia";
	static string _bundleVersion = "1.3.5";
	static int _buildNumber = 18;

    public static GameVersion _gameVersion;

	public static string GetBundleVersion()
	{
		return _bundleVersion;
	}
}

/*
 * Holds inspector-set title and info keys and localizes them when asked. As an annotation parser,
 * it replaces only "placeName" with the localized title and returns any other annotation
 * unchanged.
 */
using UnityEngine;

public class PlaceInfo : MonoBehaviour, IAnnotationParser
{
	public string _title;
	public string _info;
	public Sprite _sprite;

	public string GetTitle ()
	{
		return Localization.Get (_title);
	}

	public string GetInfo ()
	{
		return Localization.Get (_info);
	}

	public string ParseAnnotation (string annotation)
	{
		if (annotation == "placeName")
			return GetTitle ();
		return annotation;
	}
}

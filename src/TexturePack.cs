/*
 * An atlas: one texture and a map with one "name,x,y,width,height" line per image, in pixels with
 * y counted from the top of the texture. The images keep the order of the map.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public class TexturePack : MonoBehaviour
{
	public TextAsset map;
	public Texture texture;

	private string[] _names;
	private Dictionary<string, Rect> _rects;

	public bool Init()
	{
		if (_rects != null)
			return true;
		if (map == null || texture == null)
			return false;

		List<string> names = new List<string>();
		_rects = new Dictionary<string, Rect>();
		foreach (string line in map.text.Split('\n'))
		{
			string[] fields = line.Split(',');
			if (fields.Length != 5)
				continue;
			string imageName = fields[0].Trim();
			names.Add(imageName);
			_rects[imageName] = new Rect(Parse(fields[1]), Parse(fields[2]), Parse(fields[3]), Parse(fields[4]));
		}
		_names = names.ToArray();
		return true;
	}

	public string[] GetNames()
	{
		return Init() ? _names : new string[0];
	}

	public bool HasRect(string name)
	{
		return Init() && _rects.ContainsKey(name);
	}

	public Rect GetRect(string name)
	{
		return _rects[name];
	}

	private static float Parse(string field)
	{
		return float.Parse(field.Trim(), CultureInfo.InvariantCulture);
	}
}

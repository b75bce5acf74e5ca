/*
 * Pushes the outline and glow settings of a GUIEd_TextStyle into every text material that uses it.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUITextStyle
{
	/// <summary>
	/// The style is read on each ConfigureShaders call, so edits to it take effect the next time
	/// that method runs.
	/// </summary>
	private GUIEd_TextStyle _style;
	private List<Material> _materials = new List<Material>();

	public GUITextStyle(GUIEd_TextStyle style)
	{
		_style = style;
	}

	public string getName()
	{
		return _style.name;
	}

	public void AddMaterial(Material material)
	{
		// Each material is kept once, so ConfigureShaders writes it once per call however often it
		// was added.
		if (!_materials.Contains(material))
		{
			_materials.Add(material);
		}
	}

	public void ConfigureShaders()
	{
		// Only materials added before the call are updated; a material added later keeps its own
		// values until ConfigureShaders runs again.
		foreach (Material material in _materials)
		{
			material.SetColor("_OutlineColor", _style.outlineColor);
			material.SetColor("_GlowColor", _style.glowColor);
			material.SetFloat("_AAScale", _style.aascale);
			material.SetFloat("_Edge", _style.edge);
			material.SetFloat("_Outline", _style.outline);
			material.SetFloat("_OutlineSize", _style.outlinesize);
			material.SetFloat("_GlowX", _style.glowx);
			material.SetFloat("_GlowY", _style.glowy);
			material.SetFloat("_GlowStart", _style.glowstart);
			material.SetFloat("_GlowEnd", _style.glowend);
		}
	}
}

/*
 * Holds one font's attributes as loosely typed fields, plus two tables: glyph data keyed by
 * character code and textures keyed by page index. The constructor creates both tables and then
 * calls ClearCashedData. ClearCashedData sets every attribute back to null and empties the tables,
 * so one instance can be reused for another font without allocating new dictionaries.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 
/// Class       : GUIFontCashedData
/// Inherits    : Object
/// Description : Caches font data
/// 
/// </summary>
class GUIFontCashedData {

	#region protected fields

	internal string _fontName;
	internal string _fontCharset;
	/// <summary>
	/// Typed as object so each value can be null, which ClearCashedData uses to mark it unset;
	/// readers have to cast to whatever type was stored.
	/// </summary>
	internal object _fontSize;
	internal object _fontBold;
	internal object _fontItalic;
	internal object _fontUnicode;
	internal object _fontStretchH;
	internal object _fontSmooth;
	internal object _fontOutline;
	
	internal object _fontLineHeight;
	internal object _fontBase;
	internal object _fontScaleW;
	internal object _fontScaleH;
	internal object _fontPacked;
	internal object _fontPages;
	internal object _fontAlphaChnl;
	internal object _fontRedChnl;
	internal object _fontGreenChnl;
	internal object _fontBlueChnl;
	
	internal object _fontCharCount;
	internal object _fontDistance;
	
	internal Dictionary<short, GUIFontChar> _charDictionary;
	internal Dictionary<byte, Texture> _pageDictionary;
	
	#endregion
	
	internal GUIFontCashedData(){
		
		// Both dictionaries must exist before ClearCashedData runs, because it calls Clear on them
		// and would throw a NullReferenceException on null fields.
		this._charDictionary = new Dictionary<short, GUIFontChar>();
		this._pageDictionary = new Dictionary<byte, Texture>();
		
		this.ClearCashedData();
		
	}
	
	internal void ClearCashedData () {
		
		this._fontName = null;
		this._fontCharset = null;
		this._fontSize = null;
		this._fontBold = null;
		this._fontItalic = null;
		this._fontUnicode = null;
		this._fontStretchH = null;
		this._fontSmooth = null;
		this._fontOutline = null;
		
		this._fontLineHeight = null;
		this._fontBase = null;
		this._fontScaleW = null;
		this._fontScaleH = null;
		this._fontPacked = null;
		this._fontPages = null;
		this._fontAlphaChnl = null;
		this._fontRedChnl = null;
		this._fontGreenChnl = null;
		this._fontBlueChnl = null;
		
		this._fontCharCount = null;
		this._fontDistance = null;
		
		this._charDictionary.Clear();
		this._pageDictionary.Clear();

	}
}

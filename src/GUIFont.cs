/*
 * Loads one bitmap font, chosen by name and by the current localisation font set, from XML text
 * parsed into a Neuron tree. It then turns strings into positioned glyph sprites. StaticInitialise
 * must run first: it sets the shared font asset list and the uplink port counter, and registers
 * every node name. Initialise then picks the FontPack and FontSet, parses the XML, finds the
 * kernings branch, attaches an uplink facade and reads the padding. Layout runs CreateSpriteList,
 * then SeparateSpriteListIntoLines, then FormatSpriteBlock, all on the same sprite list. Glyph,
 * page and font-wide values are read from the tree lazily into a GUIFontCashedData cache, which
 * onChange clears.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static GUIObject;

public class GUIFont : DeepThought.Neuron
{
	const int buffer_capacity = 512;
	/// <summary>
	/// Shared across all fonts: each successful Initialise takes the current value as its port and
	/// increments it, and a negative value means no uplink facade is added.
	/// </summary>
	private static int _nextLinkFacadePort = 0;
	/// <summary>
	/// Set by StaticInitialise and read by Initialise without a null check, so StaticInitialise
	/// must run before any Initialise that has a font name.
	/// </summary>
	private static FontPack[] _fontAssetList = null;
	private DeepThought.Neuron _info;
	/// <summary>
	/// Built from the four comma-separated padding values as Rect(x, y, width, height), or all zero
	/// when the info node has no padding child.
	/// </summary>
	private Rect _padding;
	private FontPack _fontPack;
	/// <summary>
	/// The font set whose name matched the current font set; GetPageFromId searches its textures
	/// for page images.
	/// </summary>
	private FontSet _fontSet;
	/// <summary>
	/// The kernings branch of the parsed tree; when null, GetCharFromId builds glyphs with empty
	/// kerning dictionaries.
	/// </summary>
	private DeepThought.Neuron _kernings;
	/// <summary>
	/// Reused per-line groups of sprites, filled by FormatSpriteBlock and created lazily by
	/// ClearLineBuffer.
	/// </summary>
	private BetterList<BetterList<GUIFontSpriteData>>_spritesInLine;
	private DeepThought.Neuron _rootFontNeuron;
	/// <summary>
	/// Created on first access through _pCashedData, so code must reach it through that property
	/// rather than this field.
	/// </summary>
	private GUIFontCashedData _cashedData = null;
	private int _linkFacadePort;

	/// <summary>
	/// Each member indexes _nodeName, so the two lists must stay in the same order; NUM_NODENAMES
	/// is the count, not a node, and NodeName refuses every lookup if the array length differs from
	/// it.
	/// </summary>
	internal enum XML_NODE 
	{
		FONT        ,
		INFO        ,
		COMMON      ,
		PAGES       ,
		PAGE        ,
		CHARS       ,
		CHAR        ,
		KERNINGS    ,
		KERNING     ,
		UPLINK_FACADE,
		FACE        ,
		SIZE        , 
		BOLD        ,
		ITALIC      ,
		CHARSET     ,
		UNICODE     ,
		STRETCH_H   ,
		SMOOTH      ,
		OUTLINE     ,
		LINE_HEIGHT ,
		BASE        ,
		SCALE_W     ,
		SCALE_H     ,
		PACKED      ,
		ALPHA_CHNL  ,
		RED_CHNL    ,
		GREEN_CHNL  ,
		BLUE_CHNL   ,
		COUNT       ,
		ID          ,
		X           ,
		Y           ,
		WIDTH       ,
		HEIGHT      ,
		XOFFSET     ,
		YOFFSET     ,
		XADVANCE    ,
		CHNL        ,
		FIRST       ,
		SECOND      ,
		AMOUNT		,
		FILE 		,
		DISTANCE,
		NUM_NODENAMES,
	};

	/// <summary>
	/// XML element and attribute names, one per XML_NODE member and in the same order.
	/// </summary>
	internal static string [] _nodeName = {
		"font" ,
			"info" ,
			"common" ,
			"pages" ,
			"page" ,
			"chars" ,
			"char" ,
			"kernings" ,
			"kerning",
			"fontUplinkFacade",
			"face" , 
			"size" , 
			"bold" ,
			"italic" ,
			"charset" ,
			"unicode" ,
			"stretchH" ,
			"smooth" ,
			"outline" ,
			"lineHeight" ,
			"base" ,
			"scaleW" ,
			"scaleH" ,
			"packed" ,
			"alphaChnl" ,
			"redChnl" ,
			"greenChnl" ,
			"blueChnl" ,
			"count" ,
			"id" ,
			"x" ,
			"y" ,
			"width" ,
			"height" ,
			"xoffset" ,
			"yoffset" ,
			"xadvance" ,
			"chnl" ,
			"first" ,
			"second" ,
			"amount" ,
			"file" ,
			"distance",
	};

	/// <summary>
	/// Loads nothing; font data is read later by Initialise.
	/// </summary>
	public GUIFont(DeepThought.Neuron parent, DeepThought.CreationParameters parameters)  : base(parent, parameters)
	{
	}

	/// <summary>
	/// The font name comes from this neuron's own value. Each failed step logs and returns, so
	/// kerning, the uplink and the padding are set up only once the pack, the font set and the
	/// parsed tree have all been found.
	/// </summary>
	public void Initialise()
	{
		if (getValue() != null)
		{
			string fontName = getValue().getText();

			// Cleared first so that a name with no match leaves it null and reaches the not-found
			// error below.
			_fontPack = null;
			// Try to load the font from the asset list that Unity holds
			if (fontName != null)
			{
				// Linear search by exact name; the first matching pack wins.
				for (int i = 0; i < _fontAssetList.Length; ++i)
				{
					if (_fontAssetList[i].name == fontName)
					{
						_fontPack = _fontAssetList[i];

						if (Debug.isDebugBuild)
							Debug.Log("Got '" + fontName + "' via Unity inspector reference");
						break;
					}
				}
			}

			if (_fontPack == null)
			{
				Debug.LogError("'" + fontName + "' NOT FOUND!");
				return;
			}

			// only actually load the font specified by the 
			//  font handler's current font set
			string currentFontSet = Facades<LocalisationFacade>.Instance.CurrentFontSet; 
			Debug.Log("Using Font Set " + currentFontSet);
			TextAsset fontText = null;

			// The TextAsset of the set named by LocalisationFacade's CurrentFontSet holds the XML
			// font description; the first matching set is used.
			foreach (FontSet set in _fontPack.fontsets)
			{
				if (set.name == currentFontSet)
				{
					_fontSet = set;
					fontText = set.font;
					break;
				}
			}

			if (fontText == null)
			{
				Debug.LogError("'" + fontName + "' has no font set " + currentFontSet);
				return;
			}

			// The static cheapMode flag is on only for this parse and is switched back off at
			// once, so later generate calls run without it.
			DeepThought.Neuron.cheapMode = true;
			_pRootFontNeuron = DeepThought.Neuron.generate(fontText.text, null);
			DeepThought.Neuron.cheapMode = false;

			if (_pRootFontNeuron == null)
			{
				Debug.LogError("QRT - GUIFont::constructor() - the xml text was not generated into Neurons for font " 
					+ getName());
				return;
			}

			// Must come before any glyph lookup, since GetCharFromId reads _kernings when it
			// builds each glyph.
			InitialiseKerning();

			// Ports are handed out in order: for example StaticInitialise(100, …) gives the first
			// font port 100 and the next 101. The added child is the one Update later finds by
			// name and sends ticks to.
			if (_nextLinkFacadePort > -1)
			{
				_linkFacadePort = _nextLinkFacadePort;
				++_nextLinkFacadePort;

				_pRootFontNeuron.add("<UplinkFacade name=\"" + NodeName(XML_NODE.UPLINK_FACADE) + "\" port=\"" + _linkFacadePort + "\"/>", null);
			}

			// grab padding data from font file so we can get padding later
			_info = null;
			DeepThought.Neuron paddingNeuron = null;
			// Only the first info child is used for padding.
			foreach (DeepThought.Neuron child in _pRootFontNeuron)
			{
				if (child.getType() ==  NodeName(XML_NODE.INFO))
				{
					_info = child;
					paddingNeuron = _info.tryGetChild("padding");
					break;
				}
			}

			if (paddingNeuron == null)
			{
				Debug.LogWarning("No padding info found for font");
				_padding = Rect.MinMaxRect(0,0,0,0);
			}
			else
			{
				// For example "1,2,3,4" gives Rect(1, 2, 3, 4); fewer than four values makes the
				// indexing throw.
				string [] values = paddingNeuron.Value.String.Split(',');
				_padding = new Rect(float.Parse(values[0]), float.Parse(values[1]), float.Parse(values[2]), float.Parse(values[3]));
			}

		}
		else
		{
			Debug.LogWarning("QRT - GUIFont::constructor() - could not find value or value is not a string for font "
				+ getName());
		}
	}

	public Rect padding
	{
		get { return _padding; }
	}

	/// <summary>
	/// Registers every name in _nodeName with NeuronFactoryStore under the plain Neuron type, so
	/// the tree built in Initialise can use those node types.
	/// </summary>
	public static void StaticInitialise(int fontUplinkStartPort, FontPack[] fontAssetList)
	{
		_nextLinkFacadePort = fontUplinkStartPort;
		_fontAssetList = fontAssetList;

		for (int i = 0; i < (int) XML_NODE.NUM_NODENAMES; i++)
			DeepThought.NeuronFactoryStore.add<DeepThought.Neuron>(NodeName((XML_NODE)i));
	}

	/// <summary>
	/// Asks the cache to clear; every lookup and property here reads the tree again whenever its
	/// cached entry is null or missing, and true is always returned.
	/// </summary>
	public override bool onChange(string changePath)
	{
		_pCashedData.ClearCashedData();
		return true;
	}

	/// <summary>
	/// The base class handles the message first; only TICK_STRING is acted on here, driving Update
	/// with Unity's frame delta.
	/// </summary>
	public override void onMessage(DeepThought.Neuron messageItem, DeepThought.Neuron resultItem)
	{
		base.onMessage(messageItem, resultItem);
		string messageName = messageItem.getName();

		switch(messageName)
		{
		case TICK_STRING:
			Update(Time.deltaTime);
			break;
		}
	}


	/// <summary>
	/// Appends one sprite per drawable character, with x set to the pen position on a single line
	/// starting at 0. Pen and _charNumber restart at 0 on each call, even when the list already
	/// holds sprites.
	/// </summary>
	public void CreateSpriteList(string text, float scale, ref BetterList<GUIFontSpriteData> sprites)
	{

		int curPos = 0;
		float width = 0;
		GUIFontChar lastChar = null;

		char previousCharacter = (char) 0;
		foreach (char character in text)
		{        
			
			// Tabs make no sprite and do not move the pen.
			if (character == '\t')
			{
				previousCharacter = character;
			}
			else if (character == '\r')
			{
				// A carriage return right after a newline adds no second break, so "A\n\rB" gives
				// A one break; breaks before the first sprite are dropped.
				if (previousCharacter != '\n' && sprites.Count > 0)
					sprites[sprites.Count - 1]._break++;
				
				previousCharacter = character;
			}
			else if (character == '\n')
			{
				if (sprites.Count > 0)
					sprites[sprites.Count - 1]._break++;
				
				previousCharacter = character;
			}
            else
            {
				previousCharacter = character;

                // Characters not in the font are logged and skipped without advancing the pen or
                // the _charNumber count.
                GUIFontChar thisChar = GetCharFromId((short) character);

                if (thisChar == null)
                {
                    Debug.LogWarning("QRT - GUIFont::CreateSpriteList - the char supplied from the text sting cant be found in our font data. Char: " 
                        + character);
                    continue;
                }

                // initialise uv coordinates
                Rect uvCoOrds = new Rect(thisChar._xCoOrd, thisChar._yCoOrd, thisChar._width, thisChar._height);

                // scale the uv co-ordinates down from the atlas size (x by its width, y by its height)
                float oneOverScaleH = 1.0f / _pFontScaleH;
                // UVs are normalised by the atlas size and y is flipped for Unity's bottom-left
                // texture origin: with a 256x256 atlas, a glyph at (64, 32) of size 16x20 gives x
                // 0.25, y 0.875, width 0.0625, height 0.078125.
                uvCoOrds.x /= _pFontScaleW;
                uvCoOrds.y *= oneOverScaleH;
                uvCoOrds.y = 1.0f - uvCoOrds.y;
                uvCoOrds.width /= _pFontScaleW; 
                uvCoOrds.height *= oneOverScaleH; 

                // do kerning pairs
                if (lastChar != null && lastChar._kerningDictionary.ContainsKey(thisChar._charId))
                {
                    width += lastChar._kerningDictionary[thisChar._charId] * scale;
                }

                // initialise quad co-ordinates (for small rectangle representing character in line of text
                Rect quadCoOrds = new Rect(thisChar._xOffset * scale, (-thisChar._yOffset * scale), thisChar._width * scale, thisChar._height * scale);

                GUIFontSpriteData data = new GUIFontSpriteData(thisChar._charId, thisChar._width, quadCoOrds, uvCoOrds, new Vector2(width, 0),
                    thisChar._chnl, curPos, 1, thisChar._page, (byte) thisChar._yOffset);

                sprites.Add(data);
                curPos++;

                // With scale 2 and xAdvance 10, the pen moves 20 units.
                width += thisChar._xAdvance * scale;
                lastChar = thisChar;
           }
        }
    }

    /// <summary>
    /// Rewrites every sprite's world position into line-relative x and y, with y = minus (lines
    /// down × lineHeight), and sets line numbers from 1. Explicit breaks take priority. With
    /// wordwrap on and a positive availableWidth, a glyph that would overflow starts a new line and
    /// takes with it the sprites after the line's last space.
    /// </summary>
    public void SeparateSpriteListIntoLines(ref BetterList<GUIFontSpriteData> sprites, float availableWidth, float scale, float lineHeightScale, bool wordwrap)
    {
        if (sprites == null || sprites.Count == 0)
            return;

		int curPos = 0;
		int lineNum = 1;
		
		float lineWidth = 0.0f;
		float curYPos = 0.0f;
		float lineStart = lineWidth;
		float lineHeight = _pFontLineHeight * scale * lineHeightScale;
		
		// used to determine the widest point of a line at the page end
		float lastSpaceIndex = -1;
		
		int spriteCount = sprites.Count;
		int lastCharId = spriteCount - 1;
		
        GUIFontSpriteData prevData = null;

        foreach(GUIFontSpriteData data in sprites)
		{
			// calculate a temp space width to allow for kerning differences
            float tempCharSpaceWidth = data._worldCoOrds.x - lineStart;
            lineWidth += tempCharSpaceWidth;
            lineStart = data._worldCoOrds.x;

            // line break, high priority
            if(prevData != null && prevData._break > 0)
            {
                lineWidth = 0.0f;
                lineNum++;
                lastSpaceIndex = -1;

                curYPos -= (lineHeight * prevData._break);
            }
            // not yet at end of line
            else if (availableWidth > 0.0f && wordwrap && 
                (lineWidth + data._charWidth * scale) > availableWidth) // need to use the width of the actual glyph for the wordwrap test
            {
                // The final sprite never triggers a wrap.
                if (curPos != lastCharId)
                {
                    curYPos -= lineHeight;   
                    lineNum++;
                    lineWidth = 0.0f;

                    // we want to restart the run of sprites at the last 'space' so
                    if (lastSpaceIndex == curPos - 1 || lastSpaceIndex <= 0)
                    {
                        // this line has just been too much for one char, show it on next line
                        lineWidth = 0.0f;
                    }
                    else
                    {
                        // The sprites after the last space move to the new line: x is shifted so
                        // the first of them sits at 0, and y drops one line height. For a space at
                        // index 3 and sprites 4 and 5 at x 40 and 50, they become 0 and 10, and
                        // the current sprite lands at 10 plus its gap. The space itself stays on
                        // the old line.
                        GUIFontSpriteData nextSpriteData = sprites[(int) lastSpaceIndex+1];

                        float spaceXStart = nextSpriteData._worldCoOrds.x;
                        float spaceYStart = -lineHeight;
                        
                        // go back and change all x and y co-ordinates from the last space on
                        for (int j = (int) lastSpaceIndex+1; j < curPos; ++j)
                        {
                            sprites[j]._lineNumber = lineNum;
                            sprites[j]._worldCoOrds.y += spaceYStart;
                            sprites[j]._worldCoOrds.x -= spaceXStart;
                            
                            lineWidth = sprites[j]._worldCoOrds.x;                                  
                        }
                        
                        lineWidth += tempCharSpaceWidth;
                        
                    }
                    
                    // reset for next line run
                    lastSpaceIndex = - 1;
                }
            }

            // Every sprite, wrapped or not, takes its final line-relative position from the
            // running state here.
            data._lineNumber = lineNum;
            data._worldCoOrds.x = lineWidth;
            data._worldCoOrds.y = curYPos;

            // Character id 32 is the space, remembered as the wrap point for the current line.
            if (data._charId == 32)
                lastSpaceIndex = curPos;

            curPos++;
            prevData = data;
        }
	}

	/// <summary>
	/// Stores whatever FirstChildOfType finds for the kernings name; GetCharFromId skips kerning
	/// when this is null.
	/// </summary>
	void InitialiseKerning()
	{
		_kernings = _pRootFontNeuron.FirstChildOfType(NodeName(XML_NODE.KERNINGS));
	}

	/// <summary>
	/// Allocates buffer_capacity lists, each with an initial capacity of 64.
	/// </summary>
	void InitialiseLineBuffer()
	{
		_spritesInLine = new BetterList<BetterList<GUIFontSpriteData>>(buffer_capacity);
		for (int i = 0; i < buffer_capacity; ++i)
			_spritesInLine[i] = new BetterList<GUIFontSpriteData>(64);
	}

	/// <summary>
	/// The first call only creates the buffer; later calls empty each line list so the lists can be
	/// reused.
	/// </summary>
	void ClearLineBuffer()
	{
		// Not yet created
		if (_spritesInLine == null)
		{
			InitialiseLineBuffer();
			return;
		}
		
		int maxLine = Mathf.Max(buffer_capacity, _spritesInLine.Count);
		for (int i = 0; i < maxLine; ++i)
			_spritesInLine[i].Clear();
	}

	/// <summary>
	/// Expects sprites already run through SeparateSpriteListIntoLines, with line numbers that
	/// never decrease. It groups the sprites by line, then adds a vertical offset chosen by the
	/// anchor and a per-line horizontal offset chosen by the alignment. The offsets are added to
	/// the current positions, so calling this twice shifts the text twice.
	/// </summary>
	public void FormatSpriteBlock(BetterList<GUIFontSpriteData> sprites, Rect availableSpace, GUIObjectTextData.Alignment alignment, GUIObjectTextData.Anchor anchor, float scale, float lineHeightScale)
	{
		if (sprites.Count <= 0)
			return;
		
		int sCount = sprites.Count;
		// The last sprite's line number is taken as the line count.
		int numLines = sprites[sCount - 1]._lineNumber;

		int curSprite = 0;
		float lineHeight = _pFontLineHeight * scale * lineHeightScale;

		ClearLineBuffer();

		// loop through how ever many lines we have, to create a line 'index' buffer 
		for (int k = 1; k <= numLines && k < buffer_capacity; ++k)
		{
            BetterList<GUIFontSpriteData> list = _spritesInLine[k - 1];

            // Takes the run of consecutive sprites on line k; a sprite whose number is out of
            // order stops the grouping there.
            for(; curSprite < sCount && k == sprites[curSprite]._lineNumber; curSprite++)
            {
                list.Add(sprites[curSprite]);
            }
        }


        // setup for anchor
		float yPosDiff = availableSpace.y - sprites[0]._worldCoOrds.y + (sprites[0]._yOffset * scale);
		
		// How far the bottom of the last line (its y plus scaled yOffset, minus one line height)
		// sits above the space's bottom edge (y minus height); BOTTOM negates it to put that
		// bottom exactly on the edge.
		float yTotalPosTop = sprites[sCount - 1]._worldCoOrds.y + (sprites[sCount - 1]._yOffset * scale) - lineHeight - (availableSpace.y - availableSpace.height);
		// Simplifies to (yPosDiff − yTotalPosTop) / 2, the midpoint between the top-anchor and
		// bottom-anchor offsets, used for CENTRE.
		float yTotalPosMid = (yTotalPosTop + yPosDiff) * 0.5f - yTotalPosTop;
		
		// cap y position to availableSpace as file anchor can be set to (-1.0f, 0.0f)
		float yOffset = yPosDiff;
		if (anchor == GUIObjectTextData.Anchor.BOTTOM)
			yOffset = -yTotalPosTop;
		
		if (anchor == GUIObjectTextData.Anchor.CENTRE)
			yOffset = yTotalPosMid;

		for (int i = 0; i < numLines && i < buffer_capacity; ++i)
		{
			int spriteCount = _spritesInLine[i].Count;

			if (spriteCount <= 0)
				continue;

			// setup for alignment
			float totalLineWidth = (_spritesInLine[i][spriteCount - 1]._worldCoOrds.x + _spritesInLine[i][spriteCount - 1]._quadCoOrds.width);
			float widthDiff = availableSpace.width - totalLineWidth;
			
			float overFlow = 0.0f; 
			float xOffset = availableSpace.x;
			
			if (alignment == GUIObjectTextData.Alignment.CENTRE)
			{
				float halfLineWidth = totalLineWidth * 0.5f;
				float halfSpace = availableSpace.width * 0.5f;
				xOffset = xOffset + (halfSpace - halfLineWidth);
			}
			else if (alignment == GUIObjectTextData.Alignment.RIGHT)
			{
				xOffset += widthDiff;
			}
			else
			{
				xOffset -= overFlow;
			}

			// Apply offsets to each sprite
			for (int j = 0; j < spriteCount; ++j)
			{
				_spritesInLine[i][j]._worldCoOrds.x += xOffset;
				_spritesInLine[i][j]._worldCoOrds.y += yOffset;
			}

		}
	}



	public void LoadAndInitialise()
	{
	}


	/// <summary>
	/// Returns the cached glyph, or builds it on a miss by scanning the chars branch linearly for a
	/// char whose id matches. Not-found results are cached as null, so later calls return null
	/// without another scan and CreateSpriteList skips that character.
	/// </summary>
	GUIFontChar GetCharFromId(short charId)
	{
		if (_pCashedData._charDictionary == null || !_pCashedData._charDictionary.ContainsKey(charId))
		{
			if (_pCashedData._charDictionary == null)
			{
				Debug.LogError("Font data cache not created -- shouldn't happen");

			}
			DeepThought.Neuron charsBranch = _pRootFontNeuron.FirstChildOfType(NodeName(XML_NODE.CHARS));

			if (charsBranch != null)
			{
				if (charsBranch.numChildren > 0)
				{
					DeepThought.Neuron foundNode = null;
					string charNodeString = NodeName(XML_NODE.CHAR);

					foreach (DeepThought.Neuron child in charsBranch)
					{
						if (child.getType() != charNodeString)
							continue;

						// Each LookUpValueFromNode call returns a boxed value of the requested
						// type, so the cast must name exactly that type.
						short currCharId = (short) LookUpValueFromNode(XML_NODE.ID, typeof(short), child);
						
						if (currCharId == charId)
						{
							foundNode = child;
							break;
						}
					}

					if (foundNode != null)
					{
						GUIFontChar charData = new GUIFontChar();

						charData._page = (byte) LookUpValueFromNode(XML_NODE.PAGE, typeof(byte), foundNode);
						charData._chnl = (byte) LookUpValueFromNode(XML_NODE.CHNL, typeof(byte), foundNode);
						charData._charId = charId;
						charData._xOffset = (short) LookUpValueFromNode(XML_NODE.XOFFSET, typeof(short), foundNode);
						charData._yOffset = (short) LookUpValueFromNode(XML_NODE.YOFFSET, typeof(short), foundNode);
						charData._xCoOrd = (ushort) LookUpValueFromNode(XML_NODE.X, typeof(ushort), foundNode);
						charData._yCoOrd = (ushort) LookUpValueFromNode(XML_NODE.Y, typeof(ushort), foundNode);
						charData._width = (ushort) LookUpValueFromNode(XML_NODE.WIDTH, typeof(ushort), foundNode);
						charData._height = (ushort) LookUpValueFromNode(XML_NODE.HEIGHT, typeof(ushort), foundNode);
						charData._xAdvance = (ushort) LookUpValueFromNode(XML_NODE.XADVANCE, typeof(ushort), foundNode);

						// want to do kerning
						if (_kernings != null)
						{
							string kerningName = NodeName(XML_NODE.KERNING);

							foreach (DeepThought.Neuron kerningPair in _kernings)
							{
								if (kerningPair.getType() != kerningName)
									continue;
								
								// kern pays attention to what is first in our pair of chars
								// I then store which chars take a first, with what amount of kern
								short firstId = (short) LookUpValueFromNode(XML_NODE.FIRST, typeof(short), kerningPair);
								// Relies on kerning pairs being sorted ascending by first id: the
								// scan stops at the first pair that starts above this character.
								if (firstId > charId)
									break;
								
								if (firstId == charId)
								{
									short secondId = (short) LookUpValueFromNode(XML_NODE.SECOND, typeof(short), kerningPair);
									sbyte amount = (sbyte) LookUpValueFromNode(XML_NODE.AMOUNT, typeof(sbyte), kerningPair);
									// only takes 'interesting' kern pairs
									if (secondId != 0 && amount != 0)
										charData._kerningDictionary[secondId] = amount;
								}
							}
						}

						_pCashedData._charDictionary[charId] = charData;

					}
					else
					{
						Debug.LogWarning("QRT - GUIFont::GetCharFromId - char requested can not be found. char: " + charId + " Font: " + _pFontName);
						_pCashedData._charDictionary[charId] = null;
					}
				}
				else
				{
					Debug.LogWarning("QRT - GUIFont::GetCharFromId - we have no chars in this font: " + _pFontName);
					_pCashedData._charDictionary[charId] = null;
				}
			}
			else
			{
				Debug.LogError("QRT - GUIFont::GetCharFromId - cant find the chars branch of the font neuron tree");
				_pCashedData._charDictionary[charId] = null;
			}
		}
		
		return _pCashedData._charDictionary[charId];
	}
	
	/// <summary>
	/// Same lazy pattern as GetCharFromId, for page textures: the page's file name is matched,
	/// without its extension, against the names of the current font set's textures. A miss at any
	/// step caches null.
	/// </summary>
	public Texture GetPageFromId(byte pageId)
	{
		if (_pCashedData._pageDictionary == null || !_pCashedData._pageDictionary.ContainsKey(pageId))
		{
			DeepThought.Neuron pagesBranch = _pRootFontNeuron.FirstChildOfType(NodeName(XML_NODE.PAGES));

			if (pagesBranch.numChildren > 0)
			{
				string pageNodeName = NodeName(XML_NODE.PAGE);
				DeepThought.Neuron foundNode = null;
				foreach (DeepThought.Neuron child in pagesBranch)
				{
					if (child.getType() != pageNodeName)
						continue;

					short currPageId = (short) LookUpValueFromNode(XML_NODE.ID, typeof(short), child);
					if (currPageId == pageId)
					{
						foundNode = child;
						break;
					}
				}

				if (foundNode != null)
				{
					string textureName = (string) LookUpValueFromNode(XML_NODE.FILE, typeof(string), foundNode);

					// Cuts at the last dot, so "font_0.png" matches a texture named "font_0" and
					// "a.b.png" matches "a.b"; a name with no dot is used whole.
					int baseNameLength = textureName.Contains(".") ? textureName.LastIndexOf(".") : textureName.Length;
					Texture pageTexture = null;

					foreach (Texture2D texture in _fontSet.textures)
					{
						if (texture.name == textureName.Remove(baseNameLength))
						{
							pageTexture = texture;
							break;
						}
					}

					if (pageTexture == null)
					{
						Debug.LogError("QRT - GUIFont::GetPageFromId - a font texture was not created successfully, " +
							"is the image " + textureName.Remove(baseNameLength) + " in a resources folder? ");
					}

					_pCashedData._pageDictionary[pageId] = pageTexture;
				}
				else
				{
					Debug.LogWarning("QRT - GUIFont::GetPageFromId - page requested can not be found. page: " + pageId + " Font: " + _pFontName);
					_pCashedData._pageDictionary[pageId] = null;
				}
			}
			else
			{
				Debug.LogError("QRT - GUIFont::GetPageFromId - cant find the pages branch of the font neuron tree");
				_pCashedData._pageDictionary[pageId] = null;
			}
		}
		
		return _pCashedData._pageDictionary[pageId];
	}
	
	/// <summary>
	/// Forwards each tick to the uplink facade child that Initialise added, if one exists.
	/// </summary>
	private void Update(float fTimeStep)
	{
		// send a tick message up the tree if we have an attached uplink facade
		if (_pRootFontNeuron != null)
		{
			DtUplink.UplinkFacade uplink = (DtUplink.UplinkFacade) _pRootFontNeuron.tryGetChild(NodeName(XML_NODE.UPLINK_FACADE));
			if (uplink != null)
				uplink.message("<Neuron name=\"tick\" />");
		}
	}


	/// <summary>
	/// Looks up the node named by the enum under parentNode, or under the root when none is given,
	/// and converts its value to returnType. A missing node or value yields the type's default
	/// ("ERROR" for strings) and logs a warning unless the node is optional.
	/// </summary>
	private object LookUpValueFromNode(XML_NODE nodeName, Type returnType, DeepThought.Neuron parentNode = null)
	{
		bool returnDefaultValue = false;

		if (parentNode == null)
			parentNode = _pRootFontNeuron;

		if (parentNode == null)
		{
			Debug.LogWarning("QRT - GUIFont::LookUpValueStringFromNode() - we dont seem to have a root node, no data will be found");
			returnDefaultValue = true;
		}
		DeepThought.Neuron foundNode = null;

		if (  !returnDefaultValue )
		{
			foundNode = parentNode.tryFind(NodeName(nodeName));

			if (foundNode == null)
			{
				if (!IsOptionalNode(nodeName))
				{
					Debug.LogWarning("QRT - GUIFont::LookUpValueStringFromNode() - cant find the node requested: " + nodeName);
				}
				returnDefaultValue = true;
			}
			if (!returnDefaultValue && foundNode.getValue() == null)
			{
				if (!IsOptionalNode(nodeName))
				{
					Debug.LogWarning("QRT - GUIFont::LookUpValueStringFromNode() - node requested has no value set: " + nodeName );
				}
				returnDefaultValue = true;
			}
		}
		if (returnType == typeof(string))
		{
			return returnDefaultValue ? "ERROR" : foundNode.getValue().getText();
		} else if (returnType == typeof(bool))
		{
			return returnDefaultValue ? (bool) false : (bool) foundNode.getValue().getBoolean();
		} 
		else if (returnType == typeof(double))
		{
			return returnDefaultValue ? 0.0 : (double) foundNode.getValue().getNumber();
		} 
		else if (returnType == typeof(float))
		{ 
			return returnDefaultValue ? 0.0f : (float) foundNode.getValue().getNumber();		
		} 
		else if (returnType == typeof(int)) 
		{ 
			return returnDefaultValue ? 0 : (int)foundNode.getValue().getNumber();
		}
		else if (returnType == typeof(byte))
		{
			return returnDefaultValue ? (byte) 0: (byte) foundNode.getValue().getNumber();
		} 
		else if (returnType == typeof(sbyte)) 
		{ 
			return returnDefaultValue ? (sbyte) 0 : (sbyte) foundNode.getValue().getNumber();
		} 
		else if (returnType == typeof(ushort)) 
		{ 
			return returnDefaultValue ? (ushort)0 : (ushort)foundNode.getValue().getNumber();
		} 
		else if (returnType == typeof(short)) 
		{ 
			return returnDefaultValue ? (short)0 : (short)foundNode.getValue().getNumber();
		} 
		else
		{
			Debug.LogWarning("QRT - GUIFont::LookUpValueStringFromNode() - return type unhandled,"
				+ " we will need to add another clause to return statement: " + returnType);
			// Unhandled types return a boxed int 0, which unboxes only as int.
			return 0;
		}

	}
    #region cache properties
    /// <summary>
    /// Root of the parsed font tree; it is set only by Initialise.
    /// </summary>
    public DeepThought.Neuron _pRootFontNeuron
    {
	    get { return _rootFontNeuron; }
	    private set { _rootFontNeuron = value; }
    }
    /// <summary>
    /// Creates the cache on first access.
    /// </summary>
    private GUIFontCashedData _pCashedData
    {
	    get 
	    { 
		    if (_cashedData == null)
		    {
			    _cashedData = new GUIFontCashedData();
		    }
		    return _cashedData; 
	    }
    }       
    /// <summary>
    /// Each font-wide property caches its value on first read. null means not read yet, and a
    /// missing node caches its default, so it is not retried until the cache is cleared.
    /// </summary>
    public bool _pFontBold
    {
        get 
        {
            if (_pCashedData._fontBold == null)
            {
                _pCashedData._fontBold = (bool)LookUpValueFromNode(XML_NODE.BOLD, typeof(bool));
            }
            return (bool) _pCashedData._fontBold; 
        }
    }
    
    public bool _pFontItalic
    {
        get
        {
            if (_pCashedData._fontItalic == null)
            {
                _pCashedData._fontItalic = (bool)LookUpValueFromNode(XML_NODE.ITALIC, typeof(bool));
            }
            return (bool) _pCashedData._fontItalic; 
        }
    }
    
    public bool _pFontUnicode
    {
        get
        {
            if (_pCashedData._fontUnicode == null)
            {
                _pCashedData._fontUnicode = (bool)LookUpValueFromNode(XML_NODE.UNICODE, typeof(bool));
            }
            return (bool) _pCashedData._fontUnicode;; 
        }
    }
    
    public bool _pFontSmooth
    {
        get
        {
            if (_pCashedData._fontSmooth == null)
            {
                _pCashedData._fontSmooth = (bool)LookUpValueFromNode(XML_NODE.SMOOTH, typeof(bool));
            }
            return (bool) _pCashedData._fontSmooth; 
        }
    }
    
    public bool _pFontOutline
    {
        get
        {       
            if (_pCashedData._fontOutline == null)
            {
                _pCashedData._fontOutline = (bool)LookUpValueFromNode(XML_NODE.OUTLINE, typeof(bool));
            }
            return (bool) _pCashedData._fontOutline;        
        }
    }
    
    public bool _pFontPacked
    {
        get
        {
            if (_pCashedData._fontPacked == null)
            {
                _pCashedData._fontPacked = (bool)LookUpValueFromNode(XML_NODE.PACKED, typeof(bool));
            }
            return (bool) _pCashedData._fontPacked; 
        }
    }
        
    
    public int _pFontSize
    {
        get
        {
            if (_pCashedData._fontSize == null)
            {
                _pCashedData._fontSize = (int)LookUpValueFromNode(XML_NODE.SIZE, typeof(int));
            }
            return (int) _pCashedData._fontSize; 
        }
    }
    
    public int _pFontStretchH
    {
        get
        {
            if (_pCashedData._fontStretchH == null)
            {
                _pCashedData._fontStretchH = (int)LookUpValueFromNode(XML_NODE.STRETCH_H, typeof(int));
            }
            return (int) _pCashedData._fontStretchH; 
        }
    }
    
    /// <summary>
    /// Used by both layout passes: a missing lineHeight caches 0, so wrapped and broken lines would
    /// all share y 0.
    /// </summary>
    public int _pFontLineHeight
    {
        get
        {
            if (_pCashedData._fontLineHeight == null)
            {
                _pCashedData._fontLineHeight = (int)LookUpValueFromNode(XML_NODE.LINE_HEIGHT, typeof(int));
            }
            return (int) _pCashedData._fontLineHeight; 
        }
    }
    
    public int _pFontBase
    {
        get
        {
            if (_pCashedData._fontBase == null)
            {
                _pCashedData._fontBase = (int)LookUpValueFromNode(XML_NODE.BASE, typeof(int));
            }
            return (int) _pCashedData._fontBase; 
        }
    }
    
    /// <summary>
    /// Divisor for UV x and width in CreateSpriteList.
    /// </summary>
    public int _pFontScaleW
    {
        get
        {
            if (_pCashedData._fontScaleW == null)
            {
                _pCashedData._fontScaleW = (int)LookUpValueFromNode(XML_NODE.SCALE_W, typeof(int));
            }
            return (int) _pCashedData._fontScaleW; 
        }
    }
    
    /// <summary>
    /// Its reciprocal scales UV y and height in CreateSpriteList.
    /// </summary>
    public int _pFontScaleH
    {
        get
        {
            if (_pCashedData._fontScaleH == null)
            {
                _pCashedData._fontScaleH = (int)LookUpValueFromNode(XML_NODE.SCALE_H, typeof(int));
            }
            return (int) _pCashedData._fontScaleH; 
        }
    }
    
    public int _pFontPages
    {
        get
        {
            if (_pCashedData._fontPages == null)
            {
                _pCashedData._fontPages = (int)LookUpValueFromNode(XML_NODE.PAGES, typeof(int));
            }
            return (int) _pCashedData._fontPages; 
        }
    }
    
    public int _pFontAlphaChnl
    {
        get
        {
            if (_pCashedData._fontAlphaChnl == null)
            {
                _pCashedData._fontAlphaChnl = (int)LookUpValueFromNode(XML_NODE.ALPHA_CHNL, typeof(int));
            }
            return (int) _pCashedData._fontAlphaChnl; 
        }
    }
    
    public int _pFontRedChnl
    {
        get
        {
            if (_pCashedData._fontRedChnl == null)
            {
                _pCashedData._fontRedChnl = (int)LookUpValueFromNode(XML_NODE.RED_CHNL, typeof(int));
            }
            return (int) _pCashedData._fontRedChnl; 
        }
    }
    
    public int _pFontGreenChnl
    {
        get
        {
            if (_pCashedData._fontGreenChnl == null)
            {
                _pCashedData._fontGreenChnl = (int)LookUpValueFromNode(XML_NODE.GREEN_CHNL, typeof(int));
            }
            return (int) _pCashedData._fontGreenChnl; 
        }
    }
    
    public int _pFontBlueChnl
    {
        get
        {
            if (_pCashedData._fontBlueChnl == null)
            {
                _pCashedData._fontBlueChnl = (int)LookUpValueFromNode(XML_NODE.BLUE_CHNL, typeof(int));
            }
            return (int) _pCashedData._fontBlueChnl; 
        }
    }
    
    public int _pFontCharCount
    {
        get
        {
            if (_pCashedData._fontCharCount == null)
            {
                _pCashedData._fontCharCount = (int)LookUpValueFromNode(XML_NODE.COUNT, typeof(int));
            }
            return (int) _pCashedData._fontCharCount; 
        }
    }
    
    /// <summary>
    /// Taken from this neuron's name, not from the font file, so it needs no cache.
    /// </summary>
    public string _pFontName
    {
        get 
        {
			return getName();
        }
    }
    
     /// <summary>
     /// Cached in the _fontName field, which holds the face value from the file.
     /// </summary>
     public string _pFontFace
    {
        get
        {
            if (_pCashedData._fontName == null)
            {
                _pCashedData._fontName = (string)LookUpValueFromNode(XML_NODE.FACE, typeof(string));
            }
            return  _pCashedData._fontName; 
        }
    }
    
    public string _pFontCharset
    {
        get
        {
            if (_pCashedData._fontCharset == null)
            {
                _pCashedData._fontCharset = (string)LookUpValueFromNode(XML_NODE.CHARSET, typeof(string));
            }
            return _pCashedData._fontCharset; 
        }
    }
    /// <summary>
    /// DISTANCE is the optional node, so a font without it reads false with no warning.
    /// </summary>
    public bool _pFontDistance
    {
        get
        {
            if (_pCashedData._fontDistance == null)
            {
				_pCashedData._fontDistance = (bool)LookUpValueFromNode(XML_NODE.DISTANCE, typeof(bool));
            }
			return (bool) _pCashedData._fontDistance; 
        }
    }
	#endregion    
    
    /// <summary>
    /// Returns "ERROR" and logs when the index is out of range or when the array length disagrees
    /// with NUM_NODENAMES.
    /// </summary>
    internal static string NodeName(XML_NODE nodeName)
    {  
        int index = (int)nodeName;
        
        // as long as we havent gone through one more than the highest index value then we should be good to 
        // assume we'll get to something in the array (assumption is correct numbers of names in our deepinfo file)
        if (index >= 0 && index < (int) XML_NODE.NUM_NODENAMES)
            if ((int) XML_NODE.NUM_NODENAMES == _nodeName.Length)
            {
                return _nodeName[(int)nodeName];
            }

        Debug.LogError("QRT - GUIFont::NodeName - the index passed for a name was invalid, or we have a data mismatch, returning error string. Node: " + nodeName);

        return "ERROR";
    }
    
     /// <summary>
     /// Only DISTANCE is optional.
     /// </summary>
     internal static bool IsOptionalNode(XML_NODE nodeName)
    {
        if (nodeName == XML_NODE.DISTANCE)
            return true;
        
        return false;
    }

}
#region otherClasses
/// <summary>
/// One glyph's metrics as read from a char node; its kerning dictionary maps a following
/// character's id to the spacing adjustment applied before that character.
/// </summary>
internal class GUIFontChar
{
        internal byte _page;
        internal byte _chnl;
        internal short _charId;
        internal short _xOffset;
        internal short _yOffset;
        internal ushort _xCoOrd;
        internal ushort _yCoOrd;
        internal ushort _width;
        internal ushort _height;
        internal ushort _xAdvance;
        
        internal Dictionary<short, sbyte> _kerningDictionary; // second, amount
        
        /// <summary>
        /// The dictionary must exist before InitialiseData runs, because InitialiseData clears it.
        /// </summary>
        internal GUIFontChar ()
        {
            _kerningDictionary = new Dictionary<short, sbyte>();
            InitialiseData();
        }
        
        internal void InitialiseData()
        {
            _page = 0;
            _chnl = 0;
            _charId = 0;
            _xOffset = 0;
            _yOffset = 0;
            _xCoOrd = 0;
            _yCoOrd = 0;
            _width = 0;
            _height = 0;
            _xAdvance = 0;
            
            _kerningDictionary.Clear();
        }
        
        internal bool HasKerningPairs()
        {
            return _kerningDictionary != null && _kerningDictionary.Count > 0;
        }
    }
    
    /// <summary>
    /// One laid-out glyph. CreateSpriteList fills it, the two layout passes rewrite _worldCoOrds
    /// and _lineNumber, and _break counts the line breaks that follow it.
    /// </summary>
    public class GUIFontSpriteData
    {
        public int _charNumber;
        public int _lineNumber;
        public byte _pageNumber;
        public byte _channelNumber;
        public byte _yOffset;
        public Rect _uvCoOrds;
        public Rect _quadCoOrds;
        public short _charId;
        public ushort _charWidth;
        public Vector2 _worldCoOrds;
        public GameObject _gameObject;
        public Rect _glyphRectWorld;
        public Rect _glyphRectScreen;
        public byte _break;
        
        internal GUIFontSpriteData()
        {
            _charNumber = 0;
            _lineNumber = 0;
            _pageNumber = 0;
            _channelNumber = 0;
            _yOffset = 0;
            _uvCoOrds = new Rect();
            _quadCoOrds = new Rect();
            _charId = -1;
            _charWidth = 0;
            _worldCoOrds = new Vector2();
            _gameObject = null;
            _break = 0;
        }
        
        /// <summary>
        /// Unlike the parameterless constructor, which sets _charId to -1, this one takes all glyph
        /// data from the caller and starts _break at 0.
        /// </summary>
        public GUIFontSpriteData(short charId, ushort charWidth, Rect quadCoOrds, Rect uvCoOrds,
                                 Vector2 worldCoOrds, byte channelNum, int charNum = 0, int lineNum = 0, byte pageNum = 0, byte yOffset = 0)
        {
            _charNumber = charNum;
            _lineNumber = lineNum;
            _pageNumber = pageNum;
            _channelNumber = channelNum;
            _yOffset = yOffset;
            _uvCoOrds = uvCoOrds;
            _quadCoOrds = quadCoOrds;
            _charId = charId;
            _charWidth = charWidth;
            _worldCoOrds = worldCoOrds;
            _gameObject = null;
            _break = 0;
        }
    }
#endregion

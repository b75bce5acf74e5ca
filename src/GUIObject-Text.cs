/*
 * Builds and maintains the mesh that draws a GUIObject's text. The font turns the localised string
 * into a list of glyph sprites, which are laid out into lines inside the parent's world rect. One
 * quad per glyph is then written into the mesh of a child "text" object, and a shader is chosen
 * from the font's distance-field and channel settings. OnChange records what changed as flags, and
 * Refresh later reads them to re-rotate, re-fit or rebuild the whole block. Objects whose name
 * starts with "[BAKED]" are also rendered once by a dedicated camera into a texture and replaced
 * by a single textured quad.
 */
using UnityEngine;
using System;

public sealed partial class GUIObject
{
	/// <summary>
	/// Per-object text state: the child text GameObject, the glyph sprites from the last build, the
	/// world and screen text bounds, and the material instance used for alpha changes.
	/// </summary>
	public class GUIObjectTextData
	{
		[Flags]
		enum GUITextFlags
		{
			/// <summary>
			/// Each value is a separate bit, so several can be held in _guiTextFlags at once and
			/// tested with CheckFlag.
			/// </summary>
			RefreshRequested	= 1,
			IsRefreshing		= 2,

			ForceFullRefresh	= 4,
			RefreshSprites		= 8,
			RefreshFormat		= 16,
			RefreshSize			= 32,
			RefreshFitting		= 64,
			RefreshRotation		= 128,

			/// <summary>
			/// Same bit as RefreshRequested alone, not a combination of the refresh bits.
			/// </summary>
			ShouldRefresh		= RefreshRequested
		}

		public enum Fitting
		{
			KEEP,		// never resize text
			FIT_SMALLER,	// always shrink text to fit inside bounds
			FIT_LARGER,		// always expand text to fit bounds
			FIT_ALWAYS,		// always resize against smallest dimension to fit bounds
		}
		public enum Anchor
		{
			TOP,
			CENTRE,
			BOTTOM,
		}
		public enum Alignment
		{
			LEFT,
			CENTRE,
			RIGHT
		}

		/// <summary>
		/// Changed only through SetFlag, which forces a single bit on or off.
		/// </summary>
		GUITextFlags _guiTextFlags = 0;

		internal GUIFont _font;

		/// <summary>
		/// Child named "text" under the parent's GameObject; ValidateGameObject finds or creates
		/// it, and its transform is the pivot for fitting and rotation.
		/// </summary>
		internal GameObject _textGameObject;

		GUIObject _parentGuiObject;

		internal string _shaderName;
		BetterList<GUIFontSpriteData> _spriteData;

		/// <summary>
		/// _worldTextBounds is set by each build with y holding the block's top edge;
		/// RefreshFitting converts it into _textBounds by adding half the screen width to x and
		/// subtracting y from half the screen height.
		/// </summary>
		internal Rect _textBounds;
		internal Rect _worldTextBounds;
		/// <summary>
		/// Holds the render of baked text; destroyed and recreated on every baked rebuild.
		/// </summary>
		Texture2D _bakedText;

		bool _active;
		/// <summary>
		/// Reset on every rebuild, because the build may assign a different shared material that
		/// must be copied again.
		/// </summary>
		bool _materialIsUnique;

		/// <summary>
		/// Before the child exists only the flag is stored; ValidateGameObject sets it again once
		/// the renderer exists.
		/// </summary>
		public bool active 
		{
			get { return _active; }
			set 
			{ 
				if (_textGameObject != null)
				{
					_textGameObject.renderer.enabled = value; 
				}

				_active = value; 
			}
		}

		internal LocalisationNode _locNode;

		Material _textMaterial = null;
		/// <summary>
		/// Both accessors first give the renderer its own material copy, so an alpha change does
		/// not reach other objects sharing the material. The getter logs and returns 0 when there
		/// is no material or no _Color property; the setter then does nothing.
		/// </summary>
		public float alphaInShader
		{
			get
			{
				MakeMaterialUnique();

				if (_textMaterial == null)
				{
					Debug.LogError(_parentGuiObject.monoObject.textid + ": has no material");
					return 0f;
				}
				
				if (_textMaterial.HasProperty("_Color"))
				{
					return _textMaterial.color.a;
				}
				
				Debug.LogError(_parentGuiObject.monoObject.textid + ": material has no color");
				return 0f;
			}
			set
			{
				MakeMaterialUnique();

				if (_textMaterial != null)
				{
					if (_textMaterial.HasProperty("_Color"))
					{
						Color col = _textMaterial.color;
						col.a = value;
						_textMaterial.color = col;
					}
				}
			}
		}

		/// <summary>
		/// Reading MeshRenderer.material makes Unity create a per-renderer copy, and assigning it
		/// back as sharedMaterial keeps later reads on that copy. It is skipped when already done
		/// or when the text object does not exist yet.
		/// </summary>
		private void MakeMaterialUnique()
		{
			if (_materialIsUnique || _textGameObject == null)
			{
				return;
			}

			MeshRenderer mr = _textGameObject.GetComponent<MeshRenderer>();
			if (mr == null) return;

			_textMaterial = mr.material; 
			mr.sharedMaterial = _textMaterial;

			_materialIsUnique = true;
		}

		/// <summary>
		/// These read the parent's current settings, which may differ from those used by the last
		/// build.
		/// </summary>
		public Alignment alignment { get { return _parentGuiObject.monoObject.textalign; } }
		public Anchor anchor { get { return _parentGuiObject.monoObject.textanchor; } }
		public Fitting fitting { get { return _parentGuiObject.monoObject.textfitting; } }

		/// <summary>
		/// Only records the parent; no GameObject or mesh exists until Initialise runs the first
		/// build.
		/// </summary>
		internal GUIObjectTextData(GUIObject parentObj=null)
		{
			_parentGuiObject = parentObj;
			_shaderName = null;
			_font = null;
			_active = true;
			_spriteData = null;
			_materialIsUnique = false;
		}

		~GUIObjectTextData()
		{

		}

		/// <summary>
		/// Returns false when there is no parent, or when the build fails: no font pack or font, no
		/// glyphs, glyphs on more than one page, or no page texture.
		/// </summary>
		internal bool Initialise()
		{
			if (_parentGuiObject == null)
			{
				return false;
			}
			if (CreateInGameTextBlock())
			{
				return true;
			}
			
			Debug.LogWarning("CreateInGameTextBlock failed");
			
			return false;
		}

		public void Deinitialise()
		{
		}


		public Rect TextBounds { get { return _textBounds; } }

		/// <summary>
		/// Sets RefreshRequested and picks a refresh kind from substrings of changePath.
		/// Layout-related names force a full rebuild, rotation asks only for re-rotation, zdepth
		/// moves the text object at once, and anything else sets RefreshSprites. Contains matches
		/// substrings, so "textanchor" already matches "anchor", and the order of the checks
		/// decides which branch wins.
		/// </summary>
		internal void OnChange(string changePath)
		{
			SetFlag(GUITextFlags.RefreshRequested, true);

			if (changePath.Contains("bounds") ||
				changePath.Contains("anchor") ||
				changePath.Contains("textsize") || 
				changePath.Contains("textid") || 
				changePath.Contains("fontPack") ||
				changePath.Contains("wordwrap") ||
				changePath.Contains("textanchor") ||
				changePath.Contains("textalign") ||
				changePath.Contains("lineheight") ||
				changePath.Contains("textscale") || 
				changePath.Contains("textfitting") ||
				changePath.Contains("textscaleAsPercentage"))

			{
				SetFlag(GUITextFlags.ForceFullRefresh, true);
			}
			else if (changePath.Contains("textrotation"))
			{
				SetFlag(GUITextFlags.RefreshRotation, true);
			}
			else if (changePath.Contains("zdepth"))
			{
				// Keeps x and y and replaces only z with the parent's inverseDepth.
				if (_parentGuiObject != null && _textGameObject != null)
				{
					Vector3 pos = _textGameObject.transform.position;
					pos.Set(_textGameObject.transform.position.x, _textGameObject.transform.position.y, _parentGuiObject.inverseDepth);
					_textGameObject.transform.position = pos;
				}
			}
			else
			{
				SetFlag(GUITextFlags.RefreshSprites, true);
			}

		}

		/// <summary>
		/// Number of glyph sprites from the last build; 0 before any build.
		/// </summary>
		public int textLength
		{
			get
			{
				return (_spriteData == null) ? 0 : _spriteData.Count;
			}
		}

		/// <summary>
		/// Out-of-range indices are clamped, e.g. index 10 with 4 glyphs reads glyph 3. The result
		/// is the glyph rect's x and y relative to the parent's screen bounds.
		/// </summary>
		public Vector2 GetCharacterPosition(int index)
		{
			if (_spriteData == null || _spriteData.Count == 0)
			{
				return Vector2.zero;
			}

			index = Mathf.Clamp(index, 0, _spriteData.Count - 1);
			return new Vector2(_spriteData[index]._glyphRectWorld.x, _spriteData[index]._glyphRectWorld.y);
		}

		/// <summary>
		/// Uses the same clamping as GetCharacterPosition; the int cast truncates, so a width of
		/// 12.7 gives 12.
		/// </summary>
		public int GetCharacterWidth(int index)
		{
			if (_spriteData == null || _spriteData.Count == 0)
			{
				return 0;
			}
			index = Mathf.Clamp(index, 0, _spriteData.Count - 1);
			return (int)_spriteData[index]._glyphRectWorld.width;
		}


		/// <summary>
		/// Runs one pass, then clears every request flag, so changes recorded by OnChange are
		/// consumed even when the pass only rotated or re-fitted.
		/// </summary>
		public void Refresh(bool force = false)
		{
			if (force)
			{
				SetFlag(GUITextFlags.ForceFullRefresh, true);
			}
			RefreshImpl();

			SetFlag(GUITextFlags.RefreshRequested,		false);
			SetFlag(GUITextFlags.ForceFullRefresh,		false);
			SetFlag(GUITextFlags.RefreshFormat,			false);
			SetFlag(GUITextFlags.RefreshSprites,		false);
			SetFlag(GUITextFlags.RefreshSize,			false);
			SetFlag(GUITextFlags.RefreshFitting,		false);
			SetFlag(GUITextFlags.RefreshRotation,		false);
		}

		/// <summary>
		/// Rotation wins over fitting, and any other flag state, including none, runs a full
		/// rebuild. IsRefreshing is held only for the duration.
		/// </summary>
		private void RefreshImpl()
		{
			SetFlag(GUITextFlags.IsRefreshing, true);

			if (CheckFlag(GUITextFlags.RefreshRotation))
			{
				RefreshRotation();
			}
			else if (CheckFlag(GUITextFlags.RefreshFitting))
			{
				RefreshFitting();
			}
			else
			{
				CreateInGameTextBlock();
			}

			SetFlag(GUITextFlags.IsRefreshing, false);
		}

		/// <summary>
		/// Falls back to the raw textid when there is no localisation facade, no node for the
		/// screen's root, or a null lookup result. The node is cached after the first successful
		/// GetNode, and an empty non-null result is returned as it is.
		/// </summary>
		public string GetLocalisedText()
		{
			if (_locNode == null)
			{
				if (Facades<LocalisationFacade>.Instance == null)
				{
					return _parentGuiObject.monoObject.textid;
				}

				string root = _parentGuiObject.Screen.localisationRoot;

				_locNode = Facades<LocalisationFacade>.Instance.GetNode(root);
				if (_locNode == null)
				{
					return _parentGuiObject.monoObject.textid;
				}
			}

			string localised = _locNode.GetStringOrEmpty(_parentGuiObject.monoObject.textid);
			if (localised == null)
			{
				return _parentGuiObject.monoObject.textid;
			}
			return localised;
		}

		/// <summary>
		/// Full rebuild: resolves the font, finds or creates the text child, lays out glyph
		/// sprites, writes a new mesh, picks a shader and shared material, bakes if needed, then
		/// reapplies fitting and rotation. Returns false early on missing input or an unusable font
		/// page.
		/// </summary>
		private bool CreateInGameTextBlock()
		{
			if (_parentGuiObject.monoObject.fontPack == null)
			{
				Debug.LogError(_parentGuiObject.getName() + " has no font pack. Textfont = " + ((_parentGuiObject.monoObject.textfont == null)?"null":_parentGuiObject.monoObject.textfont.name));
				return false; 
			}

			// The font is looked up by the pack's name on every rebuild, so a changed pack takes
			// effect on the next full refresh.
			_font = Facades<GUILayoutFacade>.Instance.GetFont(_parentGuiObject.monoObject.fontPack.name);

			if (_font == null)
			{
				return false;
			}


			if (_parentGuiObject == null)
			{
				return false;
			}

			MeshFilter guiGameObjectMeshFilter;
			MeshRenderer guiGameObjectMeshRenderer;
			// Sets _textGameObject, which the positioning and vertex code below relies on.
			ValidateGameObject("text", _parentGuiObject.gameObject, out guiGameObjectMeshFilter, out guiGameObjectMeshRenderer);

			Rect bounds = _parentGuiObject.GetWorldSpaceRect();

			if (_spriteData == null)
			{
				_spriteData = new BetterList<GUIFontSpriteData>();
			}

			string inString = GetLocalisedText();

			// Construct 2D and 3D Sprite data
			float textscale = _parentGuiObject.monoObject.textscale;
			// The scale becomes a fraction of the parent's screen height, e.g. 0.05 with a height
			// of 400 gives 20.
			if (_parentGuiObject.monoObject.textscaleAsPercentage)
			{
				textscale *= _parentGuiObject.screenBounds.height;
			}

			// The list is reused across builds. The three font calls run in order: create the
			// sprites, split them into lines by bounds width and wrap setting, then place the
			// lines by alignment and anchor.
			_spriteData.Clear();
			_font.CreateSpriteList(inString, textscale, ref _spriteData);
			_font.SeparateSpriteListIntoLines(ref _spriteData, bounds.width, textscale, _parentGuiObject.monoObject.lineheight, _parentGuiObject.monoObject.wordwrap);
			_font.FormatSpriteBlock(_spriteData, bounds, _parentGuiObject.monoObject.textalign, _parentGuiObject.monoObject.textanchor, textscale, _parentGuiObject.monoObject.lineheight);

			int index = 0;


			// The text object sits at the aligned and anchored point of the bounds, e.g.
			// CENTRE/CENTRE on a 200x100 rect gives offset (100, -50). Vertices are stored
			// relative to this point, so scaling and rotation pivot there.
			Vector3 offset = Vector3.zero;
			switch (_parentGuiObject.monoObject.textalign)
			{
			case Alignment.CENTRE:
				offset.x = bounds.width / 2f;
				break;
			case Alignment.LEFT:
				offset.x = 0;
				break;
			case Alignment.RIGHT:
				offset.x = bounds.width;
				break;
			}

			switch (_parentGuiObject.monoObject.textanchor)
			{
			case Anchor.BOTTOM:
				offset.y = -bounds.height;
				break;
			case Anchor.TOP:
				offset.y = 0;
				break;
			case Anchor.CENTRE:
				offset.y = -bounds.height / 2f;
				break;
			}

			_textGameObject.transform.position = new Vector3(bounds.x, bounds.y, _parentGuiObject.inverseDepth) + offset;

			GUITextStyle tStyle = _parentGuiObject.GetTextStyleRef();


			float xMin = float.MaxValue;
			float xMax = float.MinValue;
			float yMin = float.MaxValue;
			float yMax = float.MinValue;

			float screenWidthHalf = Facades<GUILayoutFacade>.Instance.ScreenWidth * 0.5f;
			float screenHeightHalf = Facades<GUILayoutFacade>.Instance.ScreenHeight * 0.5f;
			// The _ppos offset is applied only when textscale is exactly 1 or -1; any other scale
			// uses 0.
			float ppz = Mathf.Abs(textscale) == 1f?GUIObject._ppos:0;
			Rect parentScreenBounds = _parentGuiObject.screenBounds;

			// Clearing the cached material forces MakeMaterialUnique to copy whatever material
			// this build assigns.
			_textMaterial = null;
			_materialIsUnique = false;


			bool isBaked = _parentGuiObject.getName().StartsWith("[BAKED]");

			// Buffers are sized from the sprite count, e.g. 3 glyphs give 12 vertices and 18
			// indices.
			int totalVertices = _spriteData.Count * 4;		// four vertices per quad
			Vector3[] vertices = new Vector3[totalVertices];
			Vector2[] uv = new Vector2[totalVertices];
			Vector2[] uv2 = new Vector2[totalVertices];

			int vi = 0;
			int totalIndices = _spriteData.Count * 6;		// six indices per quad
			int[] indices = new int[totalIndices];
			
			int ii = 0;
			int id = 0;
			Color[] vertexColours = null;
			// Without parent vertex colours the array stays null, and mesh.colors is later
			// assigned null.
			if (_parentGuiObject.HasVertexColours())
			{
				vertexColours = new Color[totalVertices];
			}

			// With no glyphs the old mesh is destroyed and replaced by an empty one, so stale text
			// is not drawn.
			if (_spriteData.Count == 0)
			{
				UnityEngine.Object.DestroyImmediate(guiGameObjectMeshFilter.sharedMesh);
				guiGameObjectMeshFilter.mesh = new Mesh();
				return false;
			}

			// Every glyph must share the first glyph's page; a glyph on another page aborts the
			// build.
			byte currentPageId = _spriteData[0]._pageNumber;

			foreach (GUIFontSpriteData spriteDatum in _spriteData)
			{
				if (currentPageId != spriteDatum._pageNumber)
				{
					Debug.LogError("Font system no longer supports multi-texture fonts (>1 page of glyphs)");
					return false;						// Font system no longer supports multi-texture fonts (>1 page of glyphs)
				}

				Vector3 wPos = new Vector3(spriteDatum._worldCoOrds.x, spriteDatum._worldCoOrds.y, _parentGuiObject.inverseDepth);
				// Corners are written top-left, top-right, bottom-left, bottom-right with y
				// growing upward. The index pattern 0,1,2 and 1,3,2 makes two triangles per quad,
				// and id advances by 4 so each quad indexes its own vertices.
				Vector3 wRelative = wPos - _textGameObject.transform.position;

				// vertices
				vertices[vi++] = wRelative + new Vector3(spriteDatum._quadCoOrds.x - ppz, spriteDatum._quadCoOrds.y + ppz, ppz);
				vertices[vi++] = wRelative + new Vector3(spriteDatum._quadCoOrds.x + spriteDatum._quadCoOrds.width - ppz, spriteDatum._quadCoOrds.y + ppz, ppz);
				vertices[vi++] = wRelative + new Vector3(spriteDatum._quadCoOrds.x - ppz, spriteDatum._quadCoOrds.y - spriteDatum._quadCoOrds.height + ppz, ppz);
				vertices[vi++] = wRelative + new Vector3(spriteDatum._quadCoOrds.x + spriteDatum._quadCoOrds.width - ppz, spriteDatum._quadCoOrds.y - spriteDatum._quadCoOrds.height + ppz, ppz);

				//indices
				indices[ii++] = id + 0;		//0
				indices[ii++] = id + 1;		//1
				indices[ii++]= id + 2;		//2
				indices[ii++] = id + 1;		//1
				indices[ii++] = id + 3;		//3
				indices[ii++] = id + 2;		//2
				id += 4;

				// UV
				vi -= 4;
				// vi is rewound by 4 before each attribute pass, so UVs, uv2 and colours land on
				// the same four slots as this glyph's vertices.
				uv[vi++] = new Vector2(spriteDatum._uvCoOrds.x, spriteDatum._uvCoOrds.y);
				uv[vi++] = new Vector2(spriteDatum._uvCoOrds.x + spriteDatum._uvCoOrds.width, spriteDatum._uvCoOrds.y);
				uv[vi++] = new Vector2(spriteDatum._uvCoOrds.x, spriteDatum._uvCoOrds.y - spriteDatum._uvCoOrds.height);
				uv[vi++] = new Vector2(spriteDatum._uvCoOrds.x + spriteDatum._uvCoOrds.width, spriteDatum._uvCoOrds.y - spriteDatum._uvCoOrds.height);

				// Bits 1, 2 and 4 select red, green and blue. When several are set, red beats blue
				// and blue beats green, so 6 gives index 2 and 7 gives 3.
				bool fntRed = (spriteDatum._channelNumber & 1) == 1;
				bool fntGreen = (spriteDatum._channelNumber & 2) == 2;
				bool fntBlue = (spriteDatum._channelNumber & 4) == 4;

				float channelIndex = 0f;
				if (fntGreen) channelIndex = 1f;
				if (fntBlue) channelIndex = 2f;
				if (fntRed) channelIndex = 3f;

				// Packs the index as index*256+1, e.g. blue gives 513.
				float fontChannel = channelIndex * 256f + 1f;

				// uv2.y is each vertex's local y divided by the line height in world units, e.g.
				// local y -30 with 20*1*1.5 gives 1.
				float pixels_per_font = _font._pFontLineHeight * textscale * _parentGuiObject.monoObject.lineheight;
				vi -= 4;
				uv2[vi] = new Vector2(fontChannel, -vertices[vi].y / pixels_per_font);
				vi++;
				uv2[vi] = new Vector2(fontChannel, -vertices[vi].y / pixels_per_font);
				vi++;
				uv2[vi] = new Vector2(fontChannel, -vertices[vi].y / pixels_per_font);
				vi++;
				uv2[vi] = new Vector2(fontChannel, -vertices[vi].y / pixels_per_font);
				vi++;



				if (vertexColours != null)
				{
					vi -= 4;
					// Each corner's colour is sampled one line height above that corner.
					vertexColours[vi] = _parentGuiObject.FindVertexColourForPosition(new Vector2(vertices[vi].x, vertices[vi].y+ pixels_per_font), pixels_per_font);
					vi++;
					vertexColours[vi] = _parentGuiObject.FindVertexColourForPosition(new Vector2(vertices[vi].x, vertices[vi].y+ pixels_per_font), pixels_per_font);
					vi++;
					vertexColours[vi] = _parentGuiObject.FindVertexColourForPosition(new Vector2(vertices[vi].x, vertices[vi].y+ pixels_per_font), pixels_per_font);
					vi++;
					vertexColours[vi] = _parentGuiObject.FindVertexColourForPosition(new Vector2(vertices[vi].x, vertices[vi].y+ pixels_per_font), pixels_per_font);
					vi++;
				}

				// Refresh bounds
				Vector2 v0pos = new Vector2(vertices[vi - 4].x + _textGameObject.transform.position.x, vertices[vi - 4].y + _textGameObject.transform.position.y);
				// Only corners 0 and 3, moved back to world space, grow the block bounds and
				// define this glyph's rect.
				xMin = Mathf.Min(v0pos.x, xMin);
				yMin = Mathf.Min(v0pos.y, yMin);
				xMax = Mathf.Max(v0pos.x, xMax);
				yMax = Mathf.Max(v0pos.y, yMax);

				Vector2 v3pos = new Vector2(vertices[vi - 4 + 3].x + _textGameObject.transform.position.x, vertices[vi - 4 + 3].y + _textGameObject.transform.position.y);
				xMin = Mathf.Min(v3pos.x, xMin);
				yMin = Mathf.Min(v3pos.y, yMin);
				xMax = Mathf.Max(v3pos.x, xMax);
				yMax = Mathf.Max(v3pos.y, yMax);

				
				// The rect is shifted to screen space by half the screen width in x and flipped
				// against half the screen height in y. _glyphRectWorld is then the same rect made
				// relative to the parent's screen bounds.
				spriteDatum._glyphRectScreen = Rect.MinMaxRect(v0pos.x, v0pos.y, v3pos.x, v3pos.y);
				spriteDatum._glyphRectScreen.x = screenWidthHalf + spriteDatum._glyphRectScreen.x;
				spriteDatum._glyphRectScreen.y =  screenHeightHalf - (spriteDatum._glyphRectScreen.y + spriteDatum._glyphRectScreen.height);
				spriteDatum._glyphRectWorld = spriteDatum._glyphRectScreen;
				spriteDatum._glyphRectWorld.x -= parentScreenBounds.x;
				spriteDatum._glyphRectWorld.y -= parentScreenBounds.y;

				index++;
			}
			
			// render
			guiGameObjectMeshRenderer.castShadows = false;
			guiGameObjectMeshRenderer.receiveShadows = false;


			// A fresh mesh is built each time, and the old shared mesh is destroyed immediately so
			// replaced meshes do not pile up.
			Mesh mesh = new Mesh();
			mesh.name = _textGameObject.name;
			mesh.vertices	= vertices;
			mesh.triangles	= indices;
			mesh.uv			= uv;
			mesh.uv2		= uv2;
			mesh.colors		= vertexColours;


			UnityEngine.Object.DestroyImmediate(guiGameObjectMeshFilter.sharedMesh);
			guiGameObjectMeshFilter.mesh = mesh;

			Texture finalTexture = _font.GetPageFromId(currentPageId);
			if (finalTexture == null)
			{
				Debug.LogError("no font page texture found: " + _font.getName() + ", page " + currentPageId);
				return false;
			}

			// The shader depends on two switches: a distance-field font or not, and whether the
			// first glyph's channel number differs from 0x0F.
			bool multiChannel = (_spriteData[0]._channelNumber != 0x0F);

			if (_font._pFontDistance)
			{
				if(multiChannel)
				{
					_shaderName = "Custom/DistanceFieldMultiChannel";
				}
				else
				{
					_shaderName = "Custom/DistanceField";
				}
				
			}
			else
			{
				if(multiChannel)
				{
					_shaderName = "Custom/TextMultiChannel";
				}
				else
				{
					_shaderName = "Custom/VertexColorUnlit";
				}
			}

			// The glyph corner extremes give the block's world rect, and y is moved up by the
			// height so it holds the top edge.
			_worldTextBounds = Rect.MinMaxRect(xMin, yMin, xMax, yMax);
			_worldTextBounds.y += _worldTextBounds.height;


			// Baked text is drawn once by a camera limited to the GUIBake layer into a render
			// texture 20 units larger per dimension, then copied into _bakedText. The glyph mesh
			// is then replaced by one quad showing that texture, padded by 10 on each side.
			if (isBaked)
			{
				if (_font._pFontDistance)
				{
					_shaderName = "Custom/DistanceField";
				}
				else
				{
					_shaderName = "Custom/VertexColorUnlit";
				}

				// Keeps the normal shader for the final quad, while the bake pass uses the bake or
				// additive variant.
				string baked_shader = _shaderName;

				if(multiChannel)
				{
					_shaderName = "Custom/BakeTextMultiChannel";
				}
				else
				{
					_shaderName = "Custom/VertexColorUnlitAdd";
				}

				string baked_str = string.Format("{0}-{1}-{2}-{3}", _font._pFontName, currentPageId, _shaderName.Replace("/","-"), finalTexture.name);
				if (tStyle != null)
				{
					baked_str += "-" + tStyle.getName();
				}

				// The material key combines font, page, bake shader and texture name, plus the
				// text style name when there is one.
				guiGameObjectMeshRenderer.sharedMaterial = Facades<GUIRenderFacade>.Instance.GetSharedGuiMaterial(baked_str, finalTexture, _shaderName, string.Empty, _font._pFontDistance);

				if (!Facades<GUIRenderFacade>.Instance.HasCamera("textBakeCamera"))
				{
					Facades<GUIRenderFacade>.Instance.AddCamera("textBakeCamera");
				}

				_textGameObject.layer = LayerMask.NameToLayer("GUIBake");
				Camera bakeCam = Facades<GUIRenderFacade>.Instance.GetCamera("textBakeCamera");
				bakeCam.gameObject.SetActive(true);

				bakeCam.clearFlags = CameraClearFlags.SolidColor;
				bakeCam.backgroundColor = new Color(0f, 0f, 0f, 0.0f);
				// The viewport width is the block's aspect ratio, e.g. 300x100 gives 3. The
				// orthographic size below is half the height plus 20 of padding.
				bakeCam.rect = new Rect(0, 0, _worldTextBounds.width / (_worldTextBounds.height), 1);

				// Rect.center lies half a height above the true centre because y holds the top
				// edge, e.g. top 50 and height 40 give 70, minus 40 is 30.
				Vector3 bakeCampos = (Vector3)_worldTextBounds.center;
				bakeCampos.y -= _worldTextBounds.height;
				bakeCampos.z = bakeCam.transform.position.z;
				bakeCam.transform.position = bakeCampos;
				bakeCam.orthographicSize = (_worldTextBounds.height + 20f) * 0.5f;

				// Culls everything except the text object's current layer, GUIBake.
				bakeCam.cullingMask = (1 << _textGameObject.layer);
				bakeCam.renderingPath = RenderingPath.Forward;

				RenderTexture rt = new RenderTexture(((int)_worldTextBounds.width+20), ((int)_worldTextBounds.height+20), 32);
				bakeCam.targetTexture = rt;


				// The previous baked texture is destroyed before a new one is made at the render
				// texture's size.
				UnityEngine.Object.DestroyImmediate(_bakedText);
				_bakedText = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false);
				_bakedText.wrapMode = TextureWrapMode.Clamp;
				bakeCam.Render();

				// ReadPixels copies from the active render texture, so rt must be active first.
				// Afterwards the camera target and active texture are cleared before rt is
				// destroyed.
				RenderTexture.active = rt;
				_bakedText.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
				_bakedText.Apply(false);
				// Release render texture.
				bakeCam.targetTexture = null;
				bakeCam.gameObject.SetActive(false);
				RenderTexture.active = null;
				UnityEngine.Object.DestroyImmediate(rt);


				// Returns the text object to the GUI layer, where ValidateGameObject first places
				// it.
				_textGameObject.layer = LayerMask.NameToLayer("GUI");
				finalTexture = _bakedText;

				
				vertices = new Vector3[4];
				uv = new Vector2[4];
				int[] indexes = {0, 1, 2, 1, 3, 2};
				index = 0;

				// Corners are relative to the text object and padded by 10, matching the extra 20
				// in the render texture.
				float xpos = _worldTextBounds.x - _textGameObject.transform.position.x;;
				float ypos = _worldTextBounds.y - _textGameObject.transform.position.y;;

				vertices[index++] = new Vector3(xpos - 10, ypos + 10, 0);
				vertices[index++] = new Vector3(xpos + 10 + _worldTextBounds.width, ypos + 10, 0);
				vertices[index++] = new Vector3(xpos - 10, ypos - _worldTextBounds.height - 10, 0);
				vertices[index++] = new Vector3(xpos + 10 + _worldTextBounds.width, ypos - _worldTextBounds.height - 10, 0);


				index -= 4;
				uv[index++] = new Vector2(0, 1);
				uv[index++] = new Vector2(1, 1);
				uv[index++] = new Vector2(0, 0);
				uv[index++] = new Vector2(1, 0);
				
				
				string name = mesh.name;
				

				mesh = new Mesh();
				mesh.name = name;
				mesh.vertices = vertices;
				mesh.uv = uv;
				mesh.triangles = indexes;
				mesh.colors = new Color[] {Color.white, Color.white, Color.white, Color.white};
				mesh.uv2 = null;

				UnityEngine.Object.DestroyImmediate(guiGameObjectMeshFilter.sharedMesh);
				guiGameObjectMeshFilter.mesh = mesh;



				_shaderName = baked_shader;
			}

			// Keying by the texture's instance id gives each baked texture its own shared
			// material.
			string baked_fin_str = string.Format("{0}-{1}-{2}-{3}", _font._pFontName, currentPageId, _shaderName.Replace("/", "-"), finalTexture.GetInstanceID());
			if (tStyle != null)
			{
				baked_fin_str = string.Format("{0}-{1}", baked_fin_str, tStyle.getName());
			}

			// In play mode an existing material is kept on non-baked rebuilds; it is replaced in
			// edit mode, when none is set, or for baked text.
			if (Application.isPlaying == false || guiGameObjectMeshRenderer.sharedMaterial == null || isBaked)
			{
				guiGameObjectMeshRenderer.sharedMaterial = Facades<GUIRenderFacade>.Instance.GetSharedGuiMaterial(baked_fin_str, finalTexture, _shaderName, string.Empty, _font._pFontDistance);
			}
			// The text style receives whichever material the renderer ends up with and
			// reconfigures its shaders.
			if (tStyle != null)
			{
				tStyle.AddMaterial(guiGameObjectMeshRenderer.sharedMaterial);
				tStyle.ConfigureShaders();
			}

			// Both act on the text object's transform, and fitting reads the _worldTextBounds just
			// computed, so they must follow the mesh build.
			RefreshFitting();
			RefreshRotation();

			active = _parentGuiObject.active && _parentGuiObject.visible;

			return HasCharacterGameObjects();
		}

		/// <summary>
		/// Draws the whole text rect in green and each glyph rect in magenta.
		/// </summary>
		public void OnDrawGizmos(Camera guiCamera)
		{
			Rect rect = _textBounds;
			NormalizeRect(_textBounds, ref rect, ScreenSpace.TLOrigin);
			GUIEd_Screen.DrawGizmos(guiCamera, rect, Color.green, GUIEd_Screen.EditorDrawStyle.Text);

			foreach (GUIFontSpriteData sd in _spriteData)
			{
				rect = sd._glyphRectScreen;
				NormalizeRect(sd._glyphRectScreen, ref rect, ScreenSpace.TLOrigin);
				GUIEd_Screen.DrawGizmos(guiCamera, rect, Color.magenta, GUIEd_Screen.EditorDrawStyle.Text);
			}
		}

		/// <summary>
		/// Updates _textBounds, then scales the text object uniformly by the smaller of the
		/// bounds-to-text width and height ratios. E.g. bounds 200x100 and text 400x50 give 0.5 and
		/// 2, so 0.5: FIT_SMALLER and FIT_ALWAYS use 0.5 and FIT_LARGER keeps 1. KEEP returns
		/// before touching the scale.
		/// </summary>
		private void RefreshFitting()
		{
			if (_textGameObject == null || _spriteData.Count == 0) return;

			float screenWidthHalf = Facades<GUILayoutFacade>.Instance.ScreenWidth * 0.5f;
			float screenHeightHalf = Facades<GUILayoutFacade>.Instance.ScreenHeight * 0.5f;
			_textBounds = new Rect(_worldTextBounds.x + screenWidthHalf, (screenHeightHalf - _worldTextBounds.y), _worldTextBounds.width, _worldTextBounds.height);

			Rect bounds = _parentGuiObject.GetWorldSpaceRect();

			float fittingscale = 1;
			switch (_parentGuiObject.monoObject.textfitting)
			{
			case (Fitting.KEEP):
			default:
				return;
				
			case (Fitting.FIT_ALWAYS):
				float horzScale = bounds.width/_textBounds.width;
				float vertScale = bounds.height/_textBounds.height;
				fittingscale = Mathf.Min(horzScale, vertScale);
				break;
				
			case (Fitting.FIT_LARGER):
				float horzScale1 = bounds.width/_textBounds.width;
				float vertScale1 = bounds.height/_textBounds.height;
				float fitScale1 = Mathf.Min(horzScale1, vertScale1);
				
				// only grow, not shrink
				if (fitScale1 > 1)
				{
					fittingscale = fitScale1;
				}
				break;
				
			case (Fitting.FIT_SMALLER):
				float horzScale2 = bounds.width/_textBounds.width;
				float vertScale2 = bounds.height/_textBounds.height;
				float fitScale2 = Mathf.Min(horzScale2, vertScale2);
				
				// only shrink, not grow
				if (fitScale2 < 1)
				{
					fittingscale = fitScale2;
				}
				break;
			}
			
			_textGameObject.transform.localScale	= new Vector3(fittingscale, fittingscale, 1);
		}

		/// <summary>
		/// Rotates about z only, by textrotation degrees, around the text object's origin.
		/// </summary>
		private void RefreshRotation()
		{
			_textGameObject.transform.localRotation = Quaternion.Euler(0f, 0f, _parentGuiObject.monoObject.textrotation);
		}

		/// <summary>
		/// Reuses a child with the given name, otherwise an already set _textGameObject, otherwise
		/// creates one on the GUI layer with a MeshFilter and MeshRenderer parented to parent.
		/// </summary>
		private void ValidateGameObject(string name, GameObject parent, out MeshFilter filter, out MeshRenderer renderer)
		{
			Transform parentTransform = parent.transform.FindChild(name);
			filter = null;
			renderer = null;

			if (parentTransform != null)
			{
				_textGameObject = parentTransform.gameObject;
			}

			if(_textGameObject == null) 
			{
				_textGameObject = new GameObject(name);
				
				if (_textGameObject != null)
				{
					_textGameObject.layer = LayerMask.NameToLayer("GUI");
					
					_textGameObject.transform.parent = parent.transform;
					filter = _textGameObject.AddComponent<MeshFilter>();
					renderer = _textGameObject.AddComponent<MeshRenderer>();
				}
			}
			else
			{
				filter = _textGameObject.GetComponent<MeshFilter>();
				renderer = _textGameObject.GetComponent<MeshRenderer>();
			}

			active = _parentGuiObject.active && _parentGuiObject.visible;
		}

		/// <summary>
		/// True whenever the text object exists, whether or not it has glyphs.
		/// </summary>
		public bool HasCharacterGameObjects()
		{
			return _textGameObject != null;
		}



		private bool CheckFlag(GUITextFlags flag)
		{
			return ((_guiTextFlags & flag) == 0) ? false : true;
		}

		private void ToggleFlag(GUITextFlags flag)
		{
			_guiTextFlags ^= flag;
		}

		/// <summary>
		/// Toggles only when the current state differs, so XOR acts as a plain set or clear.
		/// </summary>
		private void SetFlag(GUITextFlags flag, bool set)
		{
			if (CheckFlag(flag) != set)
			{
				ToggleFlag(flag);
			}
		}
	}	// end class GUIObjectTextData
	
}

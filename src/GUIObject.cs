using UnityEngine;
using System.Collections.Generic;
using DeepThought;

/// <summary>
/// A UI object combines a number of components to form a simple UI item.
/// </summary>
public sealed partial class GUIObject : NeuronEx, IGUIObject
{
    #region members

    /// <summary>
    /// Maximum z depth.
    /// </summary>
    const int MAX_ZDEPTH = 100;
    internal static readonly float _ppos = 0.5f;
    
    /// <summary>
    /// The monobehaviour version of this GUIObject.
    /// </summary>
    private GUIEd_Object _monoObject;

    /// <summary>
    /// Unbounded space along with its container container's offset
    /// </summary>
    private Rect _screenBounds;

    /// <summary>
    /// Normalised (0 to 1) on screen tlvt space
    /// </summary>
    private Rect _screenBoundsNormalised;

    /// <summary>
    /// The vert colours.
    /// </summary>
    private GUIVertexColours _vertexColours;

    /// <summary>
    /// The bounds.
    /// </summary>
    private GUIRect _bounds;

    /// <summary>
    /// The anchor.
    /// </summary>
    private GUIAnchor _anchor;

    /// <summary>
    /// The UI group that owns this object.
    /// </summary>
    private IGUIObject _uiGroup;

    /// <summary>
    /// The text info.
    /// </summary>
    private GUIObjectTextData _textData;

    /// <summary>
    /// The image info.
    /// </summary>
    private GUIObjectImageData _imageData;

    /// <summary>
    /// Explicit reference to an image asset - please use with care
    /// </summary>
    private Texture _explicitImageAsset;

    /// <summary>
    /// Explicit reference to a render texture
    /// </summary>
    private Texture _explicitRenderTexture;

    /// <summary>
    /// Explicit references to a TextStyle. Use with extreme caution.
    /// </summary>
    private GUITextStyle _explicitTextStyleReference;

    /// <summary>
    /// The explicit pack asset reference to push into the shaders - do not set or use unless complete emergency
    /// </summary>
    private TexturePack _explicitPackAsset;

    /// <summary>
    /// The explicit font pack asset reference to push into the shaders - do not set or use unless complete emergency
    /// </summary>
    private FontPack _explicitFontPackAsset;

    /// <summary>
    /// The enclosing screen.
    /// </summary>
    private GUIScreenDock _screen;

    /// <summary>
    /// True if has been initialised once
    /// </summary>
    private bool _initialised;

    /// <summary>
    /// True if it's screen bounds needs updating
    /// </summary>
    private bool _screenBoundsDirty = true;
    private GameObject _gameObject;
    #endregion


    #region public properties

    /// <summary>
    /// Accessor for the GUIEd_Object script that is a component of the GUIObject's gameObject.
    /// </summary>
    public GUIEd_Object monoObject
    {
        get { return _monoObject; }
        set { _monoObject = value; }
    }

    /// <summary>
    /// Gets or sets the text data.
    /// </summary>
    /// <value>The text data.</value>
    public GUIObjectTextData textData
    {
        get { return _textData; }
    }


    /// <summary>
    /// Gets or sets the data associated with an image.
    /// </summary>
    /// <value>The data associated with an iamge.</value>
    public GUIObjectImageData imageData
    {
        get { return _imageData; }
    }

    /// <summary>
    /// Gets or sets where this Object is owned by.
    /// </summary>
    /// <value>The usage.</value>
    public IGUIObject uiGroup
    {
        get { return _uiGroup; }
    }

    /// <summary>
    /// Gets the bounds.
    /// </summary>
    /// <value>The bounds.</value>
    public GUIRect bounds
    {
        get { return _bounds; }
    }

    /// <summary>
    /// Gets the bounds of the object by recursively moving up the hierachy
    /// </summary>
    /// <value>The screenbounds.</value>
    public Rect screenBounds
    {
        get { return GetScreenBounds(); }
    }

    /// <summary>
    /// Gets the anchor.
    /// </summary>
    /// <value>The anchor.</value>
    public IGUIAnchor anchor
    {
        get { return _anchor; }
    }

    /// <summary>
    /// Gets the vert colours.
    /// </summary>
    /// <value>The vert colours.</value>
    public GUIVertexColours vertexColours
    {
        get { return _vertexColours; }
    }

    /// <summary>
    /// Alpha in shader.
    /// </summary>
    public float alpha
    {
        get { return alphaInShader; }
        set { alphaInShader = value; }
    }

    /// <summary>
    /// Alpha in shader.
    /// </summary>
    public float alphaInShader
    {
        get {
            if (HasTextData() && HasImageData()) {
                Debug.LogWarning(getName() + ": Ambiguous call to alphaInShader_get");
                return 1;
            } else if (HasTextData()) {
                return _textData.alphaInShader;
            } else if (HasImageData()) {
                return _imageData.alphaInShader;
            }
            return 1;
        }
        set {
            if (HasTextData()) _textData.alphaInShader = value;
            if (HasImageData()) _imageData.alphaInShader = value;
        }
    }

    /// <summary>
    /// Uniform color of the object
    /// </summary>
    public Color uniformColor
    {
        get { return vertexColours.topLeft; }
        set
        {
            vertexColours.topLeft = value;
            vertexColours.topRight = value;
            vertexColours.bottomLeft = value;
            vertexColours.bottomRight = value;
        }
    }

    public GameObject gameObject
    {
        get { return _gameObject; }
        set { _gameObject = value; }
    }

    /// <summary>
    /// Placeholder to set the text rotation - only works with MTSDF
    /// </summary>
    public float imageRot
    {
        get { return _monoObject.imagerot; }
        set { _monoObject.imagerot = value; }
    }

    /// <summary>
    /// Placeholder to set the text rotation - only works with MTSDF
    /// </summary>
    public float imageOffsetX
    {
        get { return _monoObject.imageoffsetx; }
        set { _monoObject.imageoffsetx = value; }
    }
    /// <summary>
    /// Placeholder to set the text rotation - only works with MTSDF
    /// </summary>
    public float imageOffsetY
    {
        get { return _monoObject.imageoffsety; }
        set { _monoObject.imageoffsety = value; }
    }

    /// <summary>
    /// Gets or sets the gui text.
    /// </summary>
    /// <value>The gui text.</value>
    public string guiText
    {
        get { return _monoObject.textid; }
        set
        {
            _monoObject.textid = value;
            _monoObject.PollTextProperties();
        }
    }

    /// <summary>
    /// Set/get the name of the the texturepack's image - sets it's index accordingly.
    /// </summary>
    public string texturePackImage
    {
        get { return _monoObject.texturePack.GetNames()[(int)_monoObject.texturePackIndex]; }
        set
        {
            int id = 0;
            foreach (string name in _monoObject.texturePack.GetNames())
            {
                if (name == value)
                {
                    _monoObject.texturePackIndex = id;
                    return;
                }
                ++id;
            }
            Debug.LogWarning("Cannot set pack image to '" + value + "' because it's not in the pack!");
        }
    }

    /// <summary>
    /// Gets the enclosing screen.
    /// </summary>
    /// <value>The enclosing screen.</value>
    public GUIScreenDock Screen
    {
        get
        {
            if (_screen == null)
            {
                Neuron parent = getParent();
                while (parent != null)
                {
                    _screen = parent as GUIScreenDock;
                    if (_screen != null)
                    {
                        break;
                    }
                    parent = parent.getParent();
                }
                if (parent == null)
                {
                    Debug.LogError("GUIObject " + getName() + " is not ultimately parented to a screen");
                }
                _screen = parent as GUIScreenDock;
            }
            return _screen;
        }
    }

    /// <summary>
    /// Gets or sets the gui size.
    /// </summary>
    /// <value>The gui size.</value>
    public float textScale
    {
        get { return getChild("textscale").getValue().getNumber(); }
        set { setValue("textscale", value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="GUIObject"/> is active.
    /// </summary>
    /// <value><c>true</c> if active; otherwise, <c>false</c>.</value>
    public bool active
    {
        get { return _monoObject.isActive; }
        set
        {
            _monoObject.SetActive(value);
            if (value && !_initialised)
                Refresh();
            RefreshImageAndTextVisibility();
            // propagate to child GUIObjects
            foreach (Transform child in _monoObject.transform)
            {
                GUIEd_Object guiEdObject = child.gameObject.GetComponent<GUIEd_Object>();
                if (guiEdObject != null && guiEdObject._object != null)
                {
                    guiEdObject._object.active = value;
                }
            }
            if (_monoObject.button != null)
            {
                _monoObject.button.ResetState(value);
            }
                
            // Only send message when app is playing. When initialising we do not want the
            // menu code responding to layout events
            if (Application.isPlaying)
            {
                if (value)
                    Facades<GUILayoutFacade>.Instance.SendMessage(this, GUILayoutFacade.Message.Activate);
                else
                    Facades<GUILayoutFacade>.Instance.SendMessage(this, GUILayoutFacade.Message.Deactivate);
            }
        }
    }

    public bool interactive
    {
        get { return monoObject.isInteractive; }
        set
        {
            monoObject.SetInteractive(value);
            // Only send message when app is playing. When initialising we do not want the
            // menu code responding to layout events
            if (Application.isPlaying)
            {
                if (value)
                    Facades<GUILayoutFacade>.Instance.SendMessage(this, GUILayoutFacade.Message.Interactive);
                else
                    Facades<GUILayoutFacade>.Instance.SendMessage(this, GUILayoutFacade.Message.NonInteractive);

            }
        }
    }

    public bool initialised { get { return _initialised; } }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="GUIObject"/> is visible.
    /// </summary>
    /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
    public bool visible
    {
        get { return monoObject.isVisible; }
        set
        {
            monoObject.SetVisible(value);
            RefreshImageAndTextVisibility();
        }
    }

    /// <summary>
    /// The zdepth of this object added to the depth of its parent.
    /// </summary>
    public float depth
    {
        get
        {
            Extensions.VerifyProperty(this, "zdepth", 0.0f);
            string depthString = getText("zdepth");
            if (depthString.StartsWith("@"))
            {
                return float.Parse(depthString.Substring(1));
            }

            float depth = getNumber("zdepth");
            IGUIObject parentGUIObject = getParent() as IGUIObject;
            if (parentGUIObject != null)
            {
                depth += parentGUIObject.depth;
            }
            
            return depth;
        }
    }

    /// <summary>
    /// Gets the inversed depth.
    /// </summary>
    /// <value>The inversed depth.</value>
    public float inverseDepth
    {
        get { return MAX_ZDEPTH - depth; }
    }

    #endregion


    #region constructor


    /// <summary>
    /// Initializes a new instance of the <see cref="GUIObject"/> class.
    /// </summary>
    /// <param name="parent">The parent.</param>
    /// <param name="parameters">The create parameters.</param>
    public GUIObject(Neuron parent, CreationParameters parameters) : base(parent, parameters)
    {
        _monoObject = parameters.param as GUIEd_Object;
        _uiGroup = getParent() as IGUIObject;
        if (_monoObject == null)
        {
            // Loaded from XML (GUILoader): the editor object is made here from the "bounds", "fontPack", "textid" and "image"
            // children, and kept across level loads as screens are.
            _gameObject = new GameObject(getName());
            if (_uiGroup.gameObject != null)
                _gameObject.transform.parent = _uiGroup.gameObject.transform;
            foreach (Neuron child in this)
                if (child is GUIObject)
                    (child as GUIObject).gameObject.transform.parent = _gameObject.transform;
            _monoObject = _gameObject.AddComponent<GUIEd_Object>();
            _monoObject.xoffset = getNumber("bounds/xoffset");
            _monoObject.yoffset = getNumber("bounds/yoffset");
            _monoObject.width = getNumber("bounds/width");
            _monoObject.height = getNumber("bounds/height");
            if (getText("fontPack") != null)
                _monoObject.fontPack = ((GameObject)Resources.Load(getText("fontPack"))).GetComponent<FontPack>();
            _monoObject._object = this;
            TakeTextAndImage();
            Object.DontDestroyOnLoad(_gameObject);
        }

        _bounds = new GUIRect(_monoObject);
        _anchor = new GUIAnchor(_monoObject);
        _vertexColours = new GUIVertexColours(_monoObject);

        RefreshVertexColors();
    }
    #endregion

    #region private  functions
    /// <summary>
    /// Notifies the text and image data that the colours have changed.
    /// </summary>
    private void RefreshVertexColors()
    {
        if(HasTextData())
            _textData.OnChange("colour");
        if(HasImageData())
            _imageData.OnChange("colour");
    }

    /// <summary>
    /// An object loaded from XML keeps its text and image (a Resources path) in its "textid" and "image" children.
    /// </summary>
    private void TakeTextAndImage()
    {
        _monoObject.textid = getText("textid") ?? string.Empty;
        if (!string.IsNullOrEmpty(getText("image")))
        {
            _monoObject.image = Resources.Load(getText("image"), typeof(Texture)) as Texture;
            SetImageAsset(_monoObject.image);
        }
        _monoObject.PollTextProperties();
        _monoObject.PollImageProperties();
    }

    private void OnChangeVisibility(Neuron messageItem)
    {
        visible = messageItem.Boolean;
    }

    public void Deinitialise()
    {
        if (HasTextData())
        {
            textData.Deinitialise();
        }

        if (HasImageData())
        {
            imageData.Deinitialise();
        }
    }

    public void SetImageAsset(Texture texture)
    {
        _explicitImageAsset = texture;
    }

    public Texture GetImageAsset()
    {
        if (_explicitImageAsset != null)
        {
            string passed = _explicitImageAsset.name;
            string actual = _monoObject.image.name;
            if (passed == actual)
                return _explicitImageAsset;
            else Debug.LogWarning("Explicit image mismatch " + passed + "!=" + actual);
        }
        else Debug.LogWarning("explicit image not set");

        return null;
    }
    public void SetRenderTexture(Texture texture)
    {
        _explicitRenderTexture = texture;
    }

    public Texture GetRenderTexture()
    {
        if (_explicitRenderTexture != null)
        {
            string passed = _explicitRenderTexture.name;
            string actual = _monoObject.image.name;
            if (passed == actual)
                return _explicitRenderTexture;
            else Debug.LogWarning("Explicit render texture mismatch " + passed + "!=" + actual);
        }
        else Debug.LogWarning("explicit render texture not set");

        return null;
    }
    public void SetTexturePackAsset(TexturePack texturePack)
    {
        _explicitPackAsset = texturePack;
    }

    public TexturePack GetTexturePackAsset()
    {
        if (_explicitPackAsset != null && _explicitPackAsset.name == _monoObject.texturePack.name)
            return _explicitPackAsset;
        return null;
    }

    public void SetFontPackAsset(FontPack fontPack)
    {
        _explicitFontPackAsset = fontPack;
    }

    public FontPack GetFontPackAsset()
    {
        if (_explicitFontPackAsset != null && _explicitFontPackAsset.name == _monoObject.fontPack.name)
            return _explicitFontPackAsset;
        return null;
    }

    public void SetTextStyleRef(GUITextStyle textStyle)
    {
        _explicitTextStyleReference = textStyle;
    }

    public GUITextStyle GetTextStyleRef()
    {
        if (_explicitTextStyleReference != null)
            return _explicitTextStyleReference;
        Debug.LogWarning("Text Style Ref not returned");
        return null;
    }
    #endregion


    #region public  functions
    /// <summary>
    /// Checks for image and text data and creates it if necessary.
    /// </summary>
    private void CheckForTextAndImage()
    {
        if (_textData == null&& (monoObject.textid != null && monoObject.textid != string.Empty))
        {
            _textData = new GUIObjectTextData(this);
            if (!_textData.Initialise())
            {
                Debug.LogWarning("Text did not init properly");
                _textData = null;
            }
        }
        CheckForImageData();
        if (_initialised)
            return;
            
        interactive = interactive;

        _initialised = true;
    }

    public void CheckForImageData() {
        if (_imageData == null)
        {
            if (monoObject.image != null || monoObject.texturePack != null)
            {
                _imageData = new GUIObjectImageData(this);
                if (!_imageData.Initialise(!Application.isPlaying))
                {
                    Debug.LogWarning("Image did not init properly");
                    _imageData = null;
                }
            }
        }
    }

    /// <summary>
    /// Applies the anchor modes to the rect.
    /// </summary>
    /// <returns>The anchor.</returns>
    /// <param name="groupRect">Parent GUIObject</param>
    /// <param name="rect">Rect.</param>
    private Rect ApplyAnchor(Rect groupRect, Rect rect)
    {
        //Calculates the anchoring at drawtime and returns the modified orig width and height
        bool adjustedH = false;
        bool adjustedV = false;
        bool lockedH = false;
        bool lockedV = false;

        if (_anchor.horizontal)
        {
            switch (_anchor.anchorModeH)
            {
                case AnchorMode.Dock:
                    rect.width = groupRect.width;
                    break;
                case AnchorMode.Stretch:
                    rect.width = groupRect.width - rect.width - rect.xMin;
                    break;
            }
            adjustedH = true;
        }

        if (_anchor.vertical)
        {
            switch (_anchor.anchorModeV)
            {
                case AnchorMode.Dock:
                    rect.height = groupRect.height;
                    break;
                case AnchorMode.Stretch:
                    rect.height = groupRect.height - rect.height - rect.yMin;
                    break;
            }
            adjustedV = true;
        }

        //lock the width or height and then other function will move it around on screen. 
        switch (_anchor.lockaspect)
        {
            case GUIAnchor.LockAspect.Horizontal:
                rect.width = rect.height * _anchor.lockratio;
                break;
            case GUIAnchor.LockAspect.Vertical:
                rect.height = rect.width * _anchor.lockratio;
                break;
        }

        if (_anchor.horizontal)
        {
            switch (_anchor.anchorModeH)
            {
                case AnchorMode.Center:
                    rect.x = groupRect.width * _ppos - rect.width * _ppos;
                    break;
                case AnchorMode.Dock:
                    rect.xMin = 0.0f;
                    break;
            }
        }
        if (_anchor.vertical)
        {
            switch (_anchor.anchorModeV)
            {
                case AnchorMode.Center:
                    rect.y = groupRect.height * _ppos - rect.height * _ppos;
                    break;
                case AnchorMode.Dock:
                    rect.yMin = 0.0f;
                    break;
            }
        }

        if (!adjustedH && _anchor.right)
        {
            rect.x = groupRect.width - rect.width - rect.xMin;
        }

        if (!adjustedV && _anchor.bottom)
        {
            rect.y = groupRect.height - rect.height - rect.yMin;
        }

        return rect;

    }
    
    /// <summary>
    /// Applies the units to the rect.
    /// </summary>
    /// <returns>The units.</returns>
    /// <param name="groupRect">Group rect.</param>
    /// <param name="thisRect">This rect.</param>
    private Rect ApplyUnits(Rect groupRect, Rect thisRect)
    {
        if (_monoObject.xoffsetunit == MeasurementUnit.Percent)
        {
            thisRect.x *= groupRect.width;
        }
        else
        {
            thisRect.x = Mathf.Floor(thisRect.x);
        }

        if (_monoObject.yoffsetunit == MeasurementUnit.Percent)
        {
            thisRect.y *= groupRect.height;
        }
        else
        {
            thisRect.y = Mathf.Floor(thisRect.y);
        }

        if (_monoObject.widthunit == MeasurementUnit.Percent)
        {
            thisRect.width *= groupRect.width;
        }
        else
        {
            thisRect.width = Mathf.Floor(thisRect.width);
        }

        if (_monoObject.heightunit == MeasurementUnit.Percent)
        {
            thisRect.height *= groupRect.height;
        }
        else
        {
            thisRect.height = Mathf.Floor(thisRect.height);
        }

        return thisRect;
    }

    /// <summary>
    /// Calculates the position of the GUIObject by applying the anchor to it's predefined position 
    /// The UI group affects the output screen space of an object -- we calculate the screen space of an object
    /// for easy referencing in the renderer
    /// IMPORTANT NOTE the screen space origing is at 0,0 at the bl
    /// </summary>
    private Rect GetScreenBounds() {
        if (!_screenBoundsDirty) return _screenBounds;
        _screenBoundsDirty = false;
        Rect bounds = _bounds.rect;

        if (_uiGroup != null) {

            Rect uiGroupBounds = _uiGroup.screenBounds;
            Rect rect = ApplyAnchor(uiGroupBounds, ApplyUnits(uiGroupBounds, bounds));
            _screenBounds = rect;
            _screenBounds.x += uiGroupBounds.x;
            _screenBounds.y += uiGroupBounds.y;
            return _screenBounds;
        }
        
        _screenBounds = bounds;
        return _screenBounds;
    }
    
    /// <summary>
    /// The rendering uses TLOrigin space 
    /// </summary>
    /// <param name="rect"></param>
    /// <param name="normalizedRect"></param>
    /// <param name="screenSpace"></param>
    public static void NormalizeRect(Rect rect, ref Rect normalizedRect, ScreenSpace screenSpace)
    {
        normalizedRect.xMin = (rect.xMin / Facades<GUILayoutFacade>.Instance.ScreenWidth);
        normalizedRect.yMin = (rect.yMin / Facades<GUILayoutFacade>.Instance.ScreenHeight);
        normalizedRect.xMax = (rect.xMax / Facades<GUILayoutFacade>.Instance.ScreenWidth);
        normalizedRect.yMax = (rect.yMax / Facades<GUILayoutFacade>.Instance.ScreenHeight);
        if (screenSpace == ScreenSpace.BLOrigin)
        {
            float yMin = normalizedRect.yMin;
            normalizedRect.yMin = 1.0f - normalizedRect.yMax;
            normalizedRect.yMax = 1.0f - yMin;
        }
    }

    /// <summary>
    /// Return normalised screen space with 0,0 at either TL or BL screen
    /// </summary>
    public Rect GetNormalizedScreenRect(ScreenSpace screenSpace)
    {
        NormalizeRect(GetScreenBounds(), ref _screenBoundsNormalised, screenSpace);
        return _screenBoundsNormalised;
    }

    /// <summary>
    /// World space of 0,0 at center screen
    /// </summary>
    public Rect GetWorldSpaceRect()
    {
        float w = Facades<GUILayoutFacade>.Instance.ScreenWidth;
        float h = Facades<GUILayoutFacade>.Instance.ScreenHeight;
        if (w == 0 || h == 0)
        {
            Debug.LogWarning("GUILayoutFacade has zero dimensions!");
        }

        Rect rect = GetNormalizedScreenRect(ScreenSpace.TLOrigin);
        Vector2 origin = new Vector2(-(w * 0.5f), (h * 0.5f));
        rect.x = origin.x + (rect.x * w);
        rect.y = origin.y - (rect.y * h);
        rect.Set(rect.x, rect.y, w * rect.width, h * rect.height);

        return rect;
    }

    internal Color FindVertexColourForPosition(Vector2 vertPos, float? height = null)
    {
        Color output = Color.white;
        Color[] coloursPointsXY = new Color[4] { vertexColours.topLeft, vertexColours.topRight, vertexColours.bottomLeft, vertexColours.bottomRight };
        uint colourCount = (uint)coloursPointsXY.GetLength(0);
        if (colourCount == 0)
            return output;

        Rect screenRect = GetWorldSpaceRect();

        float uiHeight;
        float recTop;

        if (height != null)
        {
            uiHeight = height.Value;
            recTop = height.Value;
        }
        else
        {
            recTop = screenRect.y;
            uiHeight = screenRect.height;
        }

        float x = (vertPos.x - screenRect.x) / screenRect.width;
        float y = (recTop - vertPos.y) / uiHeight;

        Color topColour = new Color();
        Color botColour = new Color();

        if (x <= 0.0f)
        {
            topColour = coloursPointsXY[0];
            botColour = coloursPointsXY[2];
        }
        else if (x >= 1.0f)
        {
            topColour = coloursPointsXY[1];
            botColour = coloursPointsXY[3];
        }
        else
        {
            topColour = Color.Lerp(coloursPointsXY[0], coloursPointsXY[1], x);
            botColour = Color.Lerp(coloursPointsXY[2], coloursPointsXY[3], x);
        }
        Color finalColour = new Color();

        if (y <= 0.0f)
            finalColour = topColour;
        else if (y >= 1.0f)
            finalColour = botColour;
        else
            finalColour = Color.Lerp(topColour, botColour, y);

        return finalColour;
    }
    #endregion

    #region public overrides

    /// <summary>
    /// Callback for when a member value changes.
    /// </summary>
    /// <param name="changePath">The path of the changed member.</param>
	public override bool onChange(string changePath)
	{
        if (changePath == "textid.Text" || changePath == "image.Text")
            TakeTextAndImage();
        if (!_initialised) return true;
        _screenBoundsDirty = true;

		switch (changePath)
		{
		case "textid":
		case "image":
		case "packimage":
		case "pack":
		case "texturePackIndex":
			{
				CheckForTextAndImage();
                break;
			}
		case "interactive.Boolean":
		case "isVisible.Boolean":
			RefreshImageAndTextVisibility();
			return true;
		}
		
		if (changePath.Contains("colour"))
		{
			RefreshVertexColors();
		}
		else
		{
			if (HasTextData())
				_textData.OnChange(changePath);
			if (HasImageData())
				_imageData.OnChange(changePath);
		}

		Refresh(true);

		if (changePath.Contains("bounds") || changePath.Contains("anchor") || changePath.Contains("zdepth"))
		{
			foreach (Neuron child in this)
			{
				if (child.getType() =="uiobj")
				{
					child.onChange(this.getName() + "/" + changePath);
				}
			}
		}
		base.onChange(changePath);
		return true;
	}



    /// <summary>
    /// Callback for when a Message is received.
    /// </summary>
    /// <param name="messageItem">The Message item passed.</param>
    /// <param name="resultItem">The Message result.</param>
    public override void onMessage(Neuron messageItem, Neuron resultItem)
    {
        base.onMessage(messageItem, resultItem);

        string messageName = messageItem.getName();
        switch (messageName)
        {
            case "refreshText":
                if (HasTextData())
                {
                    _textData.OnChange("textid");
					_textData.Refresh(true);
                }
                break;
        }
    }

    /// <summary>
	/// This function is called everytime this object is changed and updated.
	/// </summary>
	public void Refresh(bool force = true) {
        CheckForTextAndImage();
        _screenBoundsDirty = true;

        if (HasTextData()) {
			_textData.Refresh(force);
		}
		
		if (HasImageData()) 
		{
			_imageData.Refresh ();
		}
        

	}

    #endregion

    #region private functions

    /// <summary>
    /// Refreshes the image and text visibility.
    /// </summary>
    private void RefreshImageAndTextVisibility()
    {
		bool newVisibility = (this.active && this.visible);
		if (HasTextData()) {
            _textData.active = newVisibility;
		}
		if (HasImageData()) {
            _imageData.active = newVisibility;
        }
    }

    #endregion

    #region public functions

    public bool HasVertexColours() { return true; }

    public bool HasTextData() {	return (_textData != null);	}
    public bool HasImageData() { return (_imageData != null); }

    /// <summary>
    /// Gets the gui object bounds in camera space.
    /// </summary>
    /// <returns>The gui object bounds in camera space.</returns>
    public Rect GetGuiObjectBoundsInPixelSpace()
    {
        return GetWorldSpaceRect();
    }

    public static void StaticInitialise()
    {

    }

    public static GUIObject Find(string objectName, string screenName = null)
    {
        if (Facades<GUILayoutFacade>.Instance == null)
        {
            return null;
        }

        // get current location

        if (screenName == null)
        {
            if (Facades<FlowFacade>.Instance == null) return null;
            screenName = Facades<FlowFacade>.Instance.CurrentLocation;
        }

        // use it to get the screen dock
        GUIScreenDock screenDock = Facades<GUILayoutFacade>.Instance.GetDock(screenName);
        if (screenDock == null)
        {
            return null;
        }

        // return the object
        return screenDock.tryGetNeuron(objectName) as GUIObject;
    }

    public static bool SearchAndAssign(string objectName, ref GUIObject objToAssignTo, string screenName = null)
    {
        if (objToAssignTo != null)
        {
            return true;
        }
        if ((objToAssignTo = GUIObject.Find(objectName, screenName)) != null)
        {
            return true;
        }
        return false;
    }

    public static bool SearchAndAssign(string objectName, ref GUIObject objToAssignTo, string objectName2, ref GUIObject objToAssignTo2, string screenName = null)
    {
        return SearchAndAssign(objectName, ref objToAssignTo, screenName) && SearchAndAssign(objectName2, ref objToAssignTo2, screenName);
    }
    public static bool SearchAndAssign(string objectName, ref GUIObject objToAssignTo, string objectName2, ref GUIObject objToAssignTo2, string objectName3, ref GUIObject objToAssignTo3, string screenName = null)
    {
        return SearchAndAssign(objectName, ref objToAssignTo, objectName2, ref objToAssignTo2, screenName) && SearchAndAssign(objectName3, ref objToAssignTo3, screenName);
    }

    public static bool SearchAndAssign(string objectName, ref GUIObject objToAssignTo, string objectName2, ref GUIObject objToAssignTo2, string objectName3, ref GUIObject objToAssignTo3, string objectName4, ref GUIObject objToAssignTo4, string screenName = null)
    {
        return SearchAndAssign(objectName, ref objToAssignTo, objectName2, ref objToAssignTo2, objectName3, ref objToAssignTo3, screenName) && SearchAndAssign(objectName4, ref objToAssignTo4, screenName);
    }

    public void OnDrawGizmos(Camera guiCamera, Color gizmoColor)
    {
        GUIEd_Screen.DrawGizmos(guiCamera, GetNormalizedScreenRect(ScreenSpace.TLOrigin), gizmoColor, GUIEd_Screen.EditorDrawStyle.BoxCross);
        if (HasTextData())
        {
            textData.OnDrawGizmos(guiCamera);
        }
    }

    #endregion
    #region properties

    /// <summary>
    /// Size of the game view or screen for use by the GUI editor object
    /// </summary>
    private Vector2 mainGameViewSize
    {
        get
        {
            System.Type T = System.Type.GetType("UnityEditor.GameView,UnityEditor");
            System.Reflection.MethodInfo GetSizeOfMainGameView = T.GetMethod("GetSizeOfMainGameView", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            System.Object Res = GetSizeOfMainGameView.Invoke(null, null);
            return (Vector2)Res;
        }
    }

    #endregion
    #region class fields

	private static Dictionary<string, int> db;
	private static Dictionary<string, int> dc;

	#endregion
    #region public accessors

    /// <summary>
    /// Number of characters in the text - they may be hidden/revealed asynchronosy
    /// </summary>
    public int textLength
    {
        get
        {
            if (HasTextData())
                return _textData.textLength;
            return 0;
        }
    }

    /// <summary>
    /// Bounds of the text in world space
    /// </summary>
    public Rect textBounds
    {
        get
        {
            if (HasTextData())
                return _textData.TextBounds;
            return Rect.MinMaxRect(0.0f, 0.0f, 0.0f, 0.0f);
        }
    }

    /// <summary>
    /// Returns the local world space of a char at the index
    /// </summary>
    public Vector2 GetCharacterPosition(int index)
    {
        if (HasTextData())
            return _textData.GetCharacterPosition(index);
        return Vector2.zero;
    }

    /// <summary>
    /// Returns the width of the char at the index scaled
    /// </summary>
    public int GetCharacterWidth(int index)
    {
        if (HasTextData())
            return _textData.GetCharacterWidth(index);
        return 0;
    }

    #endregion
}

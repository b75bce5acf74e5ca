/*
 * Builds and maintains a textured quad that draws a GUI object's image, taken either from a whole
 * texture or from one rectangle of a texture pack. Under the parent object's transform it keeps an
 * "image anchor" child that carries the anchor position, scale and rotation, and under that an
 * "image" child that holds the mesh, filter and renderer. Property changes arrive as path strings
 * through OnChange, which only sets dirty flags; Refresh then runs RefreshImpl, which applies the
 * flagged steps in a fixed order and clears the flags. Initialise fills the static triangle and UV
 * arrays that mesh creation reads and builds the GameObjects that the later steps check for null.
 * The fitting mode sizes the quad to the image, stretches it to the parent bounds, or crops it to
 * those bounds by recomputing its vertices and UVs.
 */
using System;
using UnityEngine;

public class GUIObjectImageData
{
    private bool _active = true;
    /// <summary>
    /// Setting the value enables or disables the image renderer when the image object exists. The
    /// value is stored either way, so RefreshImpl can apply it again later.
    /// </summary>
    public bool active
    {
        get { return _active; }
        set
        {
            if (_imageGameObject != null)
            {
                _imageGameObject.renderer.enabled = value;
            }

            _active = value;
        }
    }

    /// <summary>
    /// Reads and writes the "_Alpha" float on the renderer's material. In Unity, renderer.material
    /// gives this renderer its own material instance instead of the shared one. Requires
    /// _imageGameObject to be non-null.
    /// </summary>
    public float alphaInShader
    {
        get
        {
            return _imageGameObject.renderer.material.GetFloat("_Alpha");
        }
        set
        {
            _imageGameObject.renderer.material.SetFloat("_Alpha", value);
        }
    }

    /// <summary>
    /// Records only the parent and default values. No GameObject, mesh or texture exists until
    /// Initialise runs.
    /// </summary>
    internal GUIObjectImageData(GUIObject parentObj)
    {
        _imageName = string.Empty;
        _imageMesh = null;
        _imageTexture = null;

        _parentGuiObject = parentObj;

        //gradient related
        _gradientTextureName = null;
        _gradientYPosition = 1f;//bottom
    }

    /// <summary>
    /// Returns false when there is no parent or when the objects cannot be created. Otherwise it
    /// fits the quad and applies vertex colours. forceMeshCreation builds a new mesh and reapplies
    /// the renderer settings even when a mesh and renderer already exist.
    /// </summary>
    internal bool Initialise(bool forceMeshCreation = false)
    {
        // The static arrays are shared by every instance and are built once. With vertices in
        // VertId order (TL, TR, BL, BR), the indices form the triangles TL-TR-BL and TR-BR-BL. The
        // UVs map TL to (0,1) and BR to (1,0), which covers the whole texture.
        if (triangles == null) triangles = new int[6] { 0, 1, 2, 1, 3, 2 };

        if (uvs == null)
            uvs = new Vector2[4] { new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(0f, 0f), new Vector2(1f, 0f) };

        if (_parentGuiObject == null) return false;

        //-first time initialisation of the image gameObject
        if (!CreateImageGameObject(forceMeshCreation)) return false;

        //-apply the fitting flag (set dirty the mesh)
        MoldImageToFitting();

        //-apply line colours to material
        ApplyVertexColoursToMesh();

        return true;
    }

    public void Deinitialise()
    {
    }

    /// <summary>
    /// The match is a case-sensitive substring test, so any path containing "isVisible" is dropped
    /// before the other rules are checked.
    /// </summary>
    internal bool IgnorePath(string changePath)
    {
        return changePath.Contains("isVisible");
    }

    /// <summary>
    /// Turns a change path into dirty flags by substring matching. The branches are tested in order
    /// and only the first match sets flags. Nothing is drawn here; the work waits for the next
    /// Refresh.
    /// </summary>
    internal void OnChange(string changePath)
    {
        bool somethingChanged = false;
        if (IgnorePath(changePath))
            return;

        if (changePath.Contains("bounds") || changePath.Contains("anchor") || changePath.Contains("fitting"))
        {
            // Bounds, anchor or fitting changes only need a re-fit, because fitting itself
            // repositions the quad through MoveImageToAnchorPos.
            SetFlag(GUIImageFlags.RefreshImageFitting, true);
            somethingChanged = true;
        }
        else if (changePath == "texturePackIndex")
        {
            // This test is exact equality, not a substring test. A new pack rectangle changes both
            // the UVs and the region size, so the quad is re-fitted as well.
            SetFlag(GUIImageFlags.RefreshTexturePackIndex, true);
            SetFlag(GUIImageFlags.RefreshImageFitting, true);
            somethingChanged = true;
        }
        else if (changePath.Contains("image") || changePath.Contains("pack") || changePath.Contains("horizontalskew") || changePath.Contains("shader"))
        {
            // An image, pack, skew or shader change goes back through CreateImageGameObject. That
            // reloads the texture info, then re-fits the quad and recolours it.
            SetFlag(GUIImageFlags.RefreshObject, true);
            SetFlag(GUIImageFlags.RefreshImageFitting, true);
            SetFlag(GUIImageFlags.RefreshVertexColors, true);
            somethingChanged = true;
        }
        else if (changePath.Contains("imageoffset") || changePath.Contains("zdepth"))
        {
            SetFlag(GUIImageFlags.RefreshTranslation, true);
            somethingChanged = true;
        }
        else if (changePath.Contains("imagescale"))
        {
            SetFlag(GUIImageFlags.RefreshScale, true);
            somethingChanged = true;
        }
        else if (changePath.Contains("imagerot"))
        {
            SetFlag(GUIImageFlags.RefreshRotation, true);
            somethingChanged = true;
        }
        else if (changePath.Contains("colour"))
        {
            SetFlag(GUIImageFlags.RefreshVertexColors, true);
            somethingChanged = true;
        }
        // A path that matched no rule leaves every flag unchanged, so the next Refresh does
        // nothing for it.
        if (!somethingChanged)
            return;

        SetFlag(GUIImageFlags.RefreshRequested, true);
    }

    /// <summary>
    /// Changes reported through OnChange are batched until this call. FullRefreshMode is static, so
    /// while it is set every instance redoes all steps on every call.
    /// </summary>
    public void Refresh()
    {
        if (FullRefreshMode)
        {
            //refresh everything
            SetFlag(GUIImageFlags.RefreshObject, true);
            SetFlag(GUIImageFlags.RefreshImageFitting, true);
            SetFlag(GUIImageFlags.RefreshTranslation, true);
            SetFlag(GUIImageFlags.RefreshScale, true);
            SetFlag(GUIImageFlags.RefreshRotation, true);
            SetFlag(GUIImageFlags.RefreshVertexColors, true);
            SetFlag(GUIImageFlags.RefreshRequested, true);
        }
        if (FullRefreshMode || CheckFlag(GUIImageFlags.RefreshRequested))
        {
            RefreshImpl();
            // Clearing the flags after the pass makes the next Refresh a no-op until OnChange
            // requests new work.
            SetFlag(GUIImageFlags.RefreshRequested, false);
            SetFlag(GUIImageFlags.RefreshImageFitting, false);
            SetFlag(GUIImageFlags.RefreshVertexColors, false);
            SetFlag(GUIImageFlags.RefreshObject, false);
            SetFlag(GUIImageFlags.RefreshTranslation, false);
            SetFlag(GUIImageFlags.RefreshScale, false);
            SetFlag(GUIImageFlags.RefreshRotation, false);
            SetFlag(GUIImageFlags.RefreshTexturePackIndex, false);
        }
    }

    /// <summary>
    /// The order of steps matters. Object creation may reload the texture and mesh, and the UV step
    /// sets _imageRegion, which fitting reads. Positioning follows fitting. Colours come last
    /// because they are sampled at the final world positions of the vertices.
    /// </summary>
    private void RefreshImpl()
    {
        SetFlag(GUIImageFlags.IsRefreshing, true);
        
        //guiObject image properties did change
        if (CheckFlag(GUIImageFlags.RefreshObject))
        {
            // Called without forcing, so an existing mesh is kept, and a material is assigned only
            // if the renderer has none.
            CreateImageGameObject();
        }

        if (CheckFlag(GUIImageFlags.RefreshTexturePackIndex))
        {
            // Passing null keeps the mesh's existing triangles and replaces only the vertices and
            // UVs.
            SetUVsFromTexturePackIndex(null);
        }
        if (CheckFlag(GUIImageFlags.RefreshImageFitting))
        {
            MoldImageToFitting();
        }
        if (CheckFlag(GUIImageFlags.RefreshTranslation))
        {
            MoveImageToAnchorPos();
        }
        if (CheckFlag(GUIImageFlags.RefreshScale))
        {
            MoveImageToAnchorPos();
        }
        if (CheckFlag(GUIImageFlags.RefreshRotation))
        {
            RotateImage();
        }

        // CreateImageGameObject copies the parent's active state into _active. This line reapplies
        // the stored value to the renderer.
        active = _active;
        
        if (CheckFlag(GUIImageFlags.RefreshVertexColors))
        {
            ApplyVertexColoursToMesh();
        }

        SetFlag(GUIImageFlags.IsRefreshing, false);
    }
    /// <summary>
    /// The code treats y as the top edge, with height extending downward; callers compute the
    /// bottom as gbp.y - gbp.height.
    /// </summary>
    private Rect GetGuiObjectBoundsInPixelSpace()
    {
        return _parentGuiObject.GetGuiObjectBoundsInPixelSpace();
    }
    private Vector3 GetGuiVectorInPixelSpace(Vector3 v)
    {
        return v;
    }

    /// <summary>
    /// Chooses which point of the parent bounds the anchor sits on. MoveImageToAnchorPos then
    /// shifts the image so that its matching point lands there.
    /// </summary>
    public enum Anchor
    {
        TOP_LEFT = 0,
        TOP_CENTRE = 1,
        TOP_RIGHT = 2,
        RIGHT_CENTRE = 3,
        BOTTOM_RIGHT = 4,
        BOTTOM_CENTRE = 5,
        BOTTOM_LEFT = 6,
        LEFT_CENTRE = 7,
        CENTRE = 8
    };
    /// <summary>
    /// KEEP sizes the quad to _imageRegion. FIT stretches it to the parent bounds. CROP lays it out
    /// at image size and clips it to the bounds, adjusting the UVs.
    /// </summary>
    public enum Fitting
    {
        KEEP = 0,
        FIT = 1,
        CROP = 2
    };

    /// <summary>
    /// Static, so one setting affects every instance.
    /// </summary>
    public static bool FullRefreshMode;

    /// <summary>
    /// Bit flags combined in _guiImageFlags. ShouldRefresh is the same bit as RefreshRequested.
    /// </summary>
    [Flags]
    private enum GUIImageFlags
    {
        RefreshRequested = 1,
        IsRefreshing = 2,
        RefreshImageFitting = 4,
        RefreshVertexColors = 8,
        RefreshObject = 16,
        RefreshTranslation = 32,
        RefreshScale = 64,
        RefreshUV2 = 128,
        RefreshRotation = 256,
        RefreshTexturePackIndex = 1024,
        ShouldRefresh = RefreshRequested
    };

    private GUIImageFlags _guiImageFlags;

    internal string _imageName;
    /// <summary>
    /// Pixel size of the quad's source: the full texture size or the pack rectangle size. It is set
    /// by the SetUVs methods and read by KEEP and CROP.
    /// </summary>
    internal Vector2 _imageRegion;
    internal Mesh _imageMesh;
    internal Texture _imageTexture;
    internal GameObject _imageGameObject;
    /// <summary>
    /// Parent of the image object. Its transform takes position, scale and rotation, so scaling and
    /// rotation pivot on the anchor point.
    /// </summary>
    internal GameObject _imageGameObjectAnchor;

    /// <summary>
    /// The gradient name is passed to the material lookup. The y position is written into UV2 by
    /// ReApplyUV2.
    /// </summary>
    internal string _gradientTextureName;
    internal float _gradientYPosition;

    private GUIObject _parentGuiObject;

    private static Vector2[] uvs;
    private static int[] triangles = null;
    /// <summary>
    /// Set from the texture's filter mode each time CreateMesh runs.
    /// </summary>
    private bool _pointSampling = true;

    /// <summary>
    /// Vertex order shared by every vertex, UV and colour array in this class.
    /// </summary>
    enum VertId
    {
        TOP_LEFT,
        TOP_RIGHT,
        BOTTOM_LEFT,
        BOTTOM_RIGHT,

        NUM_VERTS
    }

    /// <summary>
    /// Returns 0, so every offset term in the vertex and crop math adds nothing.
    /// </summary>
    private float PixelPerfectOffset
    {
        get
        {
            return 0f;
        }
    }

    /// <summary>
    /// The quad's top-left corner is at the local origin. It extends right by region.x and down by
    /// region.y (y is negative). Skew shifts only the top edge sideways by horizontalskew times the
    /// parent's screen height. Example: region (100,50), skew 0.1, height 50 gives top corners at x
    /// 5 and 105, and bottom corners at x 0 and 100 with y -50.
    /// </summary>
    private void SetVerticesToRegion(Vector2 region)
    {
        float offset = PixelPerfectOffset;
        float skew = _parentGuiObject.monoObject.horizontalskew * _parentGuiObject.screenBounds.height;
        _imageMesh.vertices = new Vector3[4] {
			new Vector3 (-offset + skew, offset, offset),
			new Vector3 (region.x - offset + skew, offset, offset),
			new Vector3 (-offset, -region.y + offset, offset),
			new Vector3 (region.x - offset, -region.y + offset, offset)
		};
    }

    //legacy grad has the un-used UV2 set this yPosition
    private void ReApplyUV2()
    {
        MeshFilter mf = _imageGameObject.GetComponent<MeshFilter>();

        float _uv2 = _gradientYPosition;

        // Every vertex gets the same (gradient y, 0), so the value is constant across the quad.
        Vector2[] uv2 =
        {
            new Vector2(_uv2, 0f),
            new Vector2(_uv2, 0f),
            new Vector2(_uv2, 0f),
            new Vector2(_uv2, 0f)
        };

        mf.sharedMesh.uv2 = uv2;
    }

    /// <summary>
    /// Reuses children found by name and creates only the missing ones. A mesh is built only when
    /// none exists or when forced. Returns false without a parent or when no material name can be
    /// derived. On success it places the image at the top-left of the parent bounds and copies the
    /// parent's active state.
    /// </summary>
    private bool CreateImageGameObject(bool forceMeshCreation = false)
    {
        if (_parentGuiObject == null)
        {
            return false;
        }

        //create a scaling anchor
        {
            // FindChild looks up a direct child by name, so an anchor from an earlier
            // initialisation is reused instead of duplicated.
            Transform ct = _parentGuiObject.gameObject.transform.FindChild("image anchor");
            if (ct != null)
            {
                _imageGameObjectAnchor = ct.gameObject;
            }
            // The image child is looked up only when an anchor already existed, because a newly
            // made anchor has no children.
            if (_imageGameObjectAnchor == null)
            {
                _imageGameObjectAnchor = new GameObject("image anchor");
                _imageGameObjectAnchor.transform.parent = _parentGuiObject.gameObject.transform;
            }
            //find the image child
            else
            {
                ct = _imageGameObjectAnchor.transform.FindChild("image");
                if (ct != null)
                {
                    _imageGameObject = ct.gameObject;
                }
            }
        }

        //create a child for this gameObject that holds the image
        if (_imageGameObject == null)
        {
            _imageGameObject = new GameObject("image");
            _imageGameObject.transform.parent = _imageGameObjectAnchor.transform;
            _imageGameObject.layer = LayerMask.NameToLayer("GUI");
        }

        MeshFilter mf = _imageGameObject.GetComponent<MeshFilter>();
        if (mf == null)
        {
            mf = _imageGameObject.AddComponent<MeshFilter>();
        }

        // A newly added filter has no shared mesh. That null sends the code into CreateMesh below.
        _imageMesh = mf.sharedMesh;

        //-create a new mesh for this object
        string materialName;
        //-the imageName is only used in building the texture name, only required when creating a new mesh
        materialName = InitialiseMaterialInfo();
        // A null name means no texture or pack image was found. Stopping here keeps CreateMesh
        // from reading a missing _imageTexture.
        if (materialName == null)
        {
            Debug.LogError("Could not determine material name for " + _parentGuiObject.getName());
            return false;
        }
        if (_imageMesh == null || forceMeshCreation)
        {
            if (!CreateMesh())
            {
                return false;
            }

            mf.mesh = _imageMesh;

            mf.sharedMesh.RecalculateBounds();
        }

        MeshRenderer mr = _imageGameObject.GetComponent<MeshRenderer>();
        // A new renderer, or a forced creation, gets the full settings and a material. An existing
        // renderer only gets a material if it has none.
        if (mr == null || forceMeshCreation)
        {
            if (mr == null)
            {
                mr = _imageGameObject.AddComponent<MeshRenderer>();
            }
            mr.castShadows = false;
            mr.receiveShadows = false;
            mr.sharedMaterial = Facades<GUIRenderFacade>.Instance.GetSharedGuiMaterial(materialName, _imageTexture, _parentGuiObject.monoObject.shader, _gradientTextureName, false);
        }
        else if (mr.sharedMaterial == null)
        {
            mr.sharedMaterial = Facades<GUIRenderFacade>.Instance.GetSharedGuiMaterial(materialName, _imageTexture, _parentGuiObject.monoObject.shader, _gradientTextureName, false);
        }

        Rect gbp = GetGuiObjectBoundsInPixelSpace();
        // This is an initial placement. MoveImageToAnchorPos later sets localPosition relative to
        // the anchor.
        _imageGameObject.transform.position = new Vector3(gbp.x, gbp.y, _parentGuiObject.inverseDepth);
        active = _parentGuiObject.active;

        return true;
    }

    /// <summary>
    /// A single image takes priority over a texture pack. For a single image, the image asset is
    /// tried first, then the render texture. Returns null on failure. Example: texture "btn" with
    /// shader "GUI/Alpha" gives "GUIImage-btn-GUI-Alpha"; a pack whose texture is "atlas" gives
    /// "GUIImage-pack-atlas-GUI-Alpha".
    /// </summary>
    private string InitialiseMaterialInfo()
    {
        string materialName = "";
        //load the initial image for the mesh
        if (_parentGuiObject.monoObject.image != null)
        {
            _imageTexture = _parentGuiObject.GetImageAsset();

            if (_imageTexture != null)
            {
                // _imageName is updated here only; the render texture path leaves it unchanged.
                _imageName = _imageTexture.name;
            }
            else
            {
                _imageTexture = _parentGuiObject.GetRenderTexture();
                if (_imageTexture != null)
                {
                    Debug.Log("Got image '" + _imageTexture.name + "' via render texture reference");
                }
            }

            if (_imageTexture == null)
            {
                Debug.LogWarning("JQP - GUIObjectImageData::Initialise: no image");
                return null;
            }

            materialName = string.Format("GUIImage-{0}", _imageTexture.name);
        }
        //-attempt to load the image in a texture pack
        else if (_parentGuiObject.monoObject.texturePack != null)
        {
            TexturePack tp = _parentGuiObject.GetTexturePackAsset();
            if (tp == null)
            {
                Debug.LogWarning("JQP - GUIObjectImageData::Initialise - a texture pack can not be found");
                return null;
            }
            string imageName = _parentGuiObject.texturePackImage;
            if (!tp.HasRect(imageName))
            {
                Debug.LogWarning("JQP - GUIObjectImageData::Initialise - a texture pack [" + tp.name + "] has no image [" + _parentGuiObject.texturePackImage + "]");
                return null;
            }
            _imageName = imageName;
            // For a pack, the quad samples the pack's whole texture, and the UVs pick out the
            // named rectangle.
            _imageTexture = tp.texture;

            materialName = string.Format("GUIImage-pack-{0}", _imageTexture.name);
        }

        materialName = string.Format("{0}-{1}", materialName, _parentGuiObject.monoObject.shader.Replace("/", "-"));
        return materialName;
    }

    /// <summary>
    /// Reads _imageTexture.filterMode, so the texture must already be loaded, which
    /// CreateImageGameObject ensures. Always returns true.
    /// </summary>
    private bool CreateMesh()
    {
        _imageMesh = new Mesh();

        if (_parentGuiObject.monoObject.texturePack == null)
            SetUVsFromTexture(triangles);
        else
            SetUVsFromTexturePackIndex(triangles);

        //determine the pointSampling flag
        _pointSampling = (_imageTexture.filterMode == FilterMode.Point);

        return true;
    }

    /// <summary>
    /// The region becomes the texture's full pixel size, and the UVs are the static full-texture
    /// set.
    /// </summary>
    private void SetUVsFromTexture(int[] tris)
    {
        _imageRegion.x = _imageTexture.width;
        _imageRegion.y = _imageTexture.height;
        SetVerticesToRegion(_imageRegion);

        if (tris != null)
        {
            _imageMesh.triangles = tris;
        }
        _imageMesh.uv = uvs;
    }

    /// <summary>
    /// Converts the pack's pixel rectangle to UVs, treating rect y as measured from the texture's
    /// top, hence the 1 - flip. Example: a 256x256 texture with rect (64,32,32,16) gives u 0.25 to
    /// 0.375, top v 1-0.125=0.875 and bottom v 1-0.1875=0.8125.
    /// </summary>
    private void SetUVsFromTexturePackIndex(int[] tris)
    {
        TexturePack packRenderer = _parentGuiObject.GetTexturePackAsset();
        Rect uvOffsets = packRenderer.GetRect(_parentGuiObject.texturePackImage);

        _imageRegion.x = uvOffsets.width;
        _imageRegion.y = uvOffsets.height;
        SetVerticesToRegion(_imageRegion);

        if (tris != null)
        {
            _imageMesh.triangles = tris;
        }

        float uvValue;

        float minu = uvOffsets.x / _imageTexture.width;
        float maxu = minu + (uvOffsets.width / _imageTexture.width);

        uvValue = uvOffsets.y / _imageTexture.height;
        uvValue = 1f - uvValue;
        float minv = uvValue;

        uvValue = uvOffsets.y / _imageTexture.height;
        uvValue += uvOffsets.height / _imageTexture.height;
        uvValue = 1f - uvValue;
        float maxv = uvValue;

        _imageMesh.uv = new Vector2[4] {
			new Vector2 (minu, minv),
			new Vector2 (maxu, minv),
			new Vector2 (minu, maxv),
			new Vector2 (maxu, maxv)
		};
    }

    /// <summary>
    /// Returns false if the image, parent or mesh is missing. Width and height come from the mesh's
    /// TL-TR and TL-BL edge lengths. The anchor is placed at the chosen point of the parent bounds,
    /// and the image is shifted by -appliedOffset in anchor space. Example: CENTRE with bounds
    /// (10,100,200,80) and a 50x20 image puts the anchor at (110,60) and the image's top-left at
    /// local (-25,10). The image then spans x 85 to 135 and y 70 to 50, centred on the anchor.
    /// </summary>
    private bool MoveImageToAnchorPos()
    {
        if (_imageGameObject == null)
        {
            return false;
        }
        if(_parentGuiObject == null)
        {
            return false;
        }
        if (_imageMesh == null)
        {
            return false;
        }

        float width = (_imageMesh.vertices[(int)VertId.TOP_LEFT] -
                       _imageMesh.vertices[(int)VertId.TOP_RIGHT]).magnitude;
        float height = (_imageMesh.vertices[(int)VertId.TOP_LEFT] -
                        _imageMesh.vertices[(int)VertId.BOTTOM_LEFT]).magnitude;

        //-determine the BBox of the image (TLBR)
        Rect gbp = GetGuiObjectBoundsInPixelSpace();
        Rect bounds = new Rect(_imageGameObject.transform.position.x,
                     _imageGameObject.transform.position.y,
                     width, height);

        Vector3 imageAnchorOffset = Vector3.zero;
        Vector3 anchorPos = Vector3.zero;
        Vector3 appliedOffset = Vector3.zero;

        //-1) find anchor pos
        switch (_parentGuiObject.monoObject.imageanchor)
        {
            case Anchor.TOP_CENTRE:
                anchorPos.x = gbp.x + (gbp.width * 0.5f);
                anchorPos.y = gbp.y;
                //image offset - bring left
                appliedOffset.x = (bounds.width * 0.5f);
                break;
            case Anchor.TOP_RIGHT:
                anchorPos.x = gbp.x + gbp.width;
                anchorPos.y = gbp.y;
                //image offset - bring left
                appliedOffset.x = bounds.width;
                break;
            case Anchor.RIGHT_CENTRE:
                anchorPos.x = gbp.x + gbp.width;
                anchorPos.y = gbp.y - (gbp.height * 0.5f);
                //image offset - bring left, and down
                appliedOffset.x = bounds.width;
                appliedOffset.y = -(bounds.height * 0.5f);
                break;
            case Anchor.BOTTOM_RIGHT:
                anchorPos.x = gbp.x + gbp.width;
                anchorPos.y = gbp.y - gbp.height;
                //image offset - bring left and up
                appliedOffset.x = bounds.width;
                appliedOffset.y = -bounds.height;
                break;
            case Anchor.BOTTOM_CENTRE:
                anchorPos.x = gbp.x + (gbp.width * 0.5f);
                anchorPos.y = gbp.y - gbp.height;
                //image offset - bring left and up
                appliedOffset.x = (bounds.width * 0.5f);
                appliedOffset.y = -bounds.height;
                break;
            case Anchor.BOTTOM_LEFT:
                anchorPos.x = gbp.x;
                anchorPos.y = gbp.y - gbp.height;
                //image offset - bring left and up
                appliedOffset.y = -bounds.height;
                break;
            case Anchor.LEFT_CENTRE:
                anchorPos.x = gbp.x;
                anchorPos.y = gbp.y - (gbp.height * 0.5f);
                //image offset - bring left and up
                appliedOffset.y = -(bounds.height * 0.5f);
                break;
            case Anchor.CENTRE:
                anchorPos.x = gbp.x + (gbp.width * 0.5f);
                anchorPos.y = gbp.y - (gbp.height * 0.5f);
                //image offset - bring left and up
                appliedOffset.x = (bounds.width * 0.5f);
                appliedOffset.y = -(bounds.height * 0.5f);
                break;
            default:
            // Any unlisted value falls back to TOP_LEFT, with no shift.
            case Anchor.TOP_LEFT:
                anchorPos.x = gbp.x;
                anchorPos.y = gbp.y;
                break;
        }

        //-3) set correct anchor position
        _imageGameObjectAnchor.transform.position = anchorPos;

        //-3) apply the user's imageoffset
        Vector3 offset = -appliedOffset + imageAnchorOffset;
        offset.x += _parentGuiObject.monoObject.imageoffsetx;
        offset.y += _parentGuiObject.monoObject.imageoffsety;
        // The z offset puts the image at the parent's depth relative to the anchor.
        offset.z = _parentGuiObject.inverseDepth;

        _imageGameObject.transform.localPosition = offset;

        // Scale is set on the anchor, so the image grows or shrinks about the anchor point.
        // Rotation is also reapplied on every call.
        _imageGameObjectAnchor.transform.localScale = new Vector3(_parentGuiObject.monoObject.imagescalex,
                                                                  _parentGuiObject.monoObject.imagescaley,
                                                                  1);

        RotateImage();

        return true;
    }

    private void RotateImage()
    {
        // Quaternion.Euler takes degrees; the rotation is about z, the screen axis.
        _imageGameObjectAnchor.transform.localRotation = Quaternion.Euler(0, 0, _parentGuiObject.monoObject.imagerot);
    }

    /// <summary>
    /// Returns false if an object is missing, or for KEEP without a texture. Every mode re-anchors
    /// the quad, and every mode that gets past those checks recalculates the mesh bounds at the
    /// end.
    /// </summary>
    private bool MoldImageToFitting()
    {
        if (_imageGameObject == null)
        {
            return false;
        }
        if (_parentGuiObject == null)
        {
            return false;
        }
        if (_imageMesh == null)
        {
            return false;
        }

        switch (_parentGuiObject.monoObject.imagefitting)
        {
            // FIT ignores the image's own size, so the texture stretches to the parent bounds.
            case Fitting.FIT:
                //scale to fit the guiobject
                Rect gbp = GetGuiObjectBoundsInPixelSpace();
                SetVerticesToRegion(new Vector2(gbp.width, gbp.height));
                MoveImageToAnchorPos();
                break;
            case Fitting.KEEP:
                //scale to fit the image
                if (_imageTexture == null) return false;
                SetVerticesToRegion(_imageRegion);
                MoveImageToAnchorPos();
                break;
            // CROP first lays out the image at full size, then intersects it with the parent
            // bounds in world space. Left takes the max and right the min; top takes the min and
            // bottom the max, because y decreases downward.
            case Fitting.CROP:
                //fit image to imageanchor
                SetVerticesToRegion(_imageRegion);
                MoveImageToAnchorPos();
                //fit mesh to guiobject bounds, using texture coordinates
                float pxo = PixelPerfectOffset;
                Rect gbpSS = GetGuiObjectBoundsInPixelSpace();

                Vector2[] verts =
                {
                    new Vector2(gbpSS.x - pxo, gbpSS.y + pxo),
                    new Vector2(gbpSS.x + gbpSS.width - pxo, gbpSS.y + pxo),
                    new Vector2(gbpSS.x - pxo, gbpSS.y - gbpSS.height + pxo),
                    new Vector2(gbpSS.x + gbpSS.width  - pxo, gbpSS.y - gbpSS.height + pxo)
                };

                Vector3[] origVertices = _imageMesh.vertices;
                //globalise the vertices
                for (int i = 0; i < 4; i++)
                {
                    // Adds the image's world position to each local corner to get world-space
                    // corners.
                    origVertices[i] = _imageGameObject.transform.position + origVertices[i];
                }

                Vector3[] newVertices = new Vector3[4];
                newVertices[(int)VertId.TOP_LEFT] = new Vector3(Math.Max(verts[0].x, origVertices[0].x),	// new left
                                                                    Math.Min(verts[0].y, origVertices[0].y),	// new top    
                                                                    0);
                newVertices[(int)VertId.TOP_RIGHT] = new Vector3(Math.Min(verts[1].x, origVertices[1].x),	// new right
                                                                    Math.Min(verts[1].y, origVertices[1].y),	// new top
                                                                    0);
                newVertices[(int)VertId.BOTTOM_LEFT] = new Vector3(Math.Max(verts[2].x, origVertices[2].x),	// new left
                                                                    Math.Max(verts[2].y, origVertices[2].y),	// new bottom    
                                                                    0);
                newVertices[(int)VertId.BOTTOM_RIGHT] = new Vector3(Math.Min(verts[3].x, origVertices[3].x),	// new right
                                                                    Math.Max(verts[3].y, origVertices[3].y),	// new bottom        
                                                                    0);

                //calculate the corresponding UVs
                float oneOverWidth = (origVertices[(int)VertId.TOP_LEFT] -
                                      origVertices[(int)VertId.TOP_RIGHT]).magnitude;
                // The UVs map each clipped corner back into the full quad. Example: a quad at x 0
                // to 100, y 0 to -50, clipped by bounds x 20 to 200, y -10 to -100, gives TL
                // (20,-10) with UV (0.2, 0.8) and BR (100,-50) with UV (1, 0).
                oneOverWidth = 1f / oneOverWidth;
                float oneOverHeight = (origVertices[(int)VertId.TOP_LEFT] -
                                       origVertices[(int)VertId.BOTTOM_LEFT]).magnitude;
                oneOverHeight = 1f / oneOverHeight;
                float left = origVertices[(int)VertId.TOP_LEFT].x;
                float top = origVertices[(int)VertId.TOP_LEFT].y;

                Vector2[] uvNew = new Vector2[4];
                uvNew[(int)VertId.TOP_LEFT] = new Vector2(
                                        ((newVertices[(int)VertId.TOP_LEFT].x - left) * oneOverWidth),
                                        1f - (top - newVertices[(int)VertId.TOP_LEFT].y) * oneOverHeight);
                uvNew[(int)VertId.TOP_RIGHT] = new Vector2(
                                        (newVertices[(int)VertId.TOP_RIGHT].x - left) * oneOverWidth,
                                        1f - (top - newVertices[(int)VertId.TOP_RIGHT].y) * oneOverHeight);
                uvNew[(int)VertId.BOTTOM_LEFT] = new Vector2(
                                        (newVertices[(int)VertId.BOTTOM_LEFT].x - left) * oneOverWidth,
                                        1f - (top - newVertices[(int)VertId.BOTTOM_LEFT].y) * oneOverHeight);
                uvNew[(int)VertId.BOTTOM_RIGHT] = new Vector2(
                                        (newVertices[(int)VertId.BOTTOM_RIGHT].x - left) * oneOverWidth,
                                        1f - (top - newVertices[(int)VertId.BOTTOM_RIGHT].y) * oneOverHeight);

                //reposition the image
                Vector3 newPosition = new Vector3(
                                        newVertices[(int)VertId.TOP_LEFT].x,
                                        newVertices[(int)VertId.TOP_LEFT].y,
                                        _parentGuiObject.inverseDepth);
                // The image is moved to the clipped top-left, at the parent's depth.
                _imageGameObject.transform.position = newPosition;

                // Subtracting the clipped top-left from every corner makes TL local (0,0),
                // matching the moved position.
                Vector2 imageOffsetBeforeCrop = new Vector2(-newVertices[(int)VertId.TOP_LEFT].x - pxo,
                                                            -newVertices[(int)VertId.TOP_LEFT].y + pxo);
                //apply new vert offsets, taking the into account the pixel-perfect offset
                for (int i = 0; i < 4; i++)
                {
                    newVertices[i].x += imageOffsetBeforeCrop.x;
                    newVertices[i].y += imageOffsetBeforeCrop.y;
                    newVertices[i].z = 0;
                }

                _imageMesh.vertices = newVertices;

                //apply new uvs
                _imageMesh.uv = uvNew;
                break;
        }

        // Bounds are recalculated after the vertex changes so culling uses the new extents.
        _imageMesh.RecalculateBounds();
        return true;
    }

    /// <summary>
    /// Runs only when the parent reports vertex colours and the objects exist. Each vertex gets the
    /// parent's colour at its world position (image position plus local vertex), in VertId order.
    /// </summary>
    private void ApplyVertexColoursToMesh()
    {
        if (_parentGuiObject == null) return;
        //only use vertex colours for outlines
        if (!_parentGuiObject.HasVertexColours()) return;
        if (_imageGameObject == null) return;
        if (_imageMesh == null) return;

        Color[] finalColors = new Color[4];
        uint ind = 0;

        foreach (Vector3 verts in _imageMesh.vertices)
        {
            finalColors[ind++] = _parentGuiObject.FindVertexColourForPosition(
                                            new Vector2(_imageGameObject.transform.position.x
                                                            + verts.x,
                                                        _imageGameObject.transform.position.y
                                                            + verts.y)
                                            );
        }
        _imageMesh.colors = finalColors;
    }

    private bool CheckFlag(GUIImageFlags flag)
    {
        // True when any bit of the given mask is set.
        return ((_guiImageFlags & flag) != 0);
    }

    private void ToggleFlag(GUIImageFlags flag)
    {
        _guiImageFlags ^= flag;
    }

    private void SetFlag(GUIImageFlags flag, bool set)
    {
        // Toggles only when the current state differs, so setting an already-set flag, or clearing
        // a clear one, changes nothing.
        if (CheckFlag(flag) != set)
        {
            ToggleFlag(flag);
        }
    }
}

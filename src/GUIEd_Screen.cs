/*
 * Generates a dock node from the object's name, then refreshes every GUIEd_Object below it
 * depth-first against the GUI camera, each with its nearest GUIEd_Object ancestor's node, or the
 * dock, as parent. Initialise runs that refresh and, in play mode, registers the dock with the
 * layout facade. The camera is cached, coming from the render facade in play mode and from the
 * parent GUIEd_Layout in the editor. Static helpers map normalised top-left rects into
 * orthographic world space and draw them as gizmo lines.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GUIEd_Screen : MonoBehaviour
{
	//
    // Members
    //
      
    public bool 			isActive = true;		// Is this screen active?
    public bool 			overlay;				// This screen is the only screen to be rendered in the camera
    public bool             interactive = true;     // Need to disable active dock refresh on objcts that are disabled

    public GUIScreenDock    _object;
    
    public GameObject       renderObject;
    
	public bool				modal;					// All other screens are disabled during this screens life time
	public bool				solo;					// Rendering only this screen, all other screens are hidden during this screen's life time

    public string           localisationRoot = string.Empty;

	// Private members
	private Camera			_guiCamera;				// The camera we are rendering to
	
    //
    // Component Overrides
    //

    void Awake()
    {
        if( Application.isPlaying )
            DontDestroyOnLoad( this );
    }

    void Start()
    {
        // In play mode nothing refreshes here; Initialise must be called to build and register the
        // dock.
        if( Application.isPlaying == false )
            Refresh();
    }
	
    //
    // GUI Object Overrides
    // 

    public void Initialise()
    {
        Refresh();
        
        if( Application.isPlaying == true )
            Facades<GUILayoutFacade>.Instance.AddScreenDock( _object );
    }
    
    //
    // Public methods and properties
    //

    // The camera this screen is located on
    public Camera GuiCamera
    {
        get
        {
            if( _guiCamera == null )
            {
                if( Application.isPlaying == true )
                {
                    _guiCamera = Facades<GUIRenderFacade>.Instance.GetCamera( "gui00" );
                }
                else
                {
                    // Returns null without caching, so a later call retries once the screen has a
                    // parent.
                    if( transform.parent == null )
                        return null;
                    
                    GUIEd_Layout l = transform.parent.GetComponent<GUIEd_Layout>();
                    _guiCamera = l.GuiCamera;
                }
            }
            
            return _guiCamera;
        }
    }


    public GUIEd_Object GetGUIObject( string path )
    {
        Transform t = transform.Find( path );
        
        if( t == null )
            return null;
            
        return t.gameObject.GetComponent<GUIEd_Object>();
    }
    
    public void Refresh()
    {
        // The dock is regenerated on every call, replacing _object before any child refresh uses
        // it as parent.
        CreateObject();

        Camera c = GuiCamera;
                
        for( int i = 0, k = transform.GetChildCount(); i < k; ++i )
        {
            Transform t = transform.GetChild( i );
            GUIEd_Object o = t.GetComponent<GUIEd_Object>();
    
            if( o != null )
            {
                o.Refresh(c, _object);
                
                // o._object is read after o.Refresh, so grandchildren are parented to the node
                // that refresh just produced; a child without GUIEd_Object is skipped along with
                // its whole subtree.
                RefreshChildren( t, o._object, c );
            }                
        }
        
        renderObject = _object.gameObject;
                
        // In play mode the freshly built dock is left inactive after each refresh.
        if( Application.isPlaying == true )
            _object.active = false;
    }
    
    public void SendRefreshMessage()
    {
        gameObject.SendMessage( "OnRefresh" );
    }

	private void RefreshChildren( Transform t, DeepThought.Neuron parent, Camera camera_ )
	{
		for( int i = 0, k = t.GetChildCount(); i < k; ++i )
		{
			Transform child = t.GetChild( i );
			GUIEd_Object o = child.GetComponent<GUIEd_Object>();
			
			if( o != null )
			{
				o.Refresh( camera_, parent );
				RefreshChildren( child, o._object, camera_ );
			}				
		}
	}

	private void CreateObject()
	{
		// Stripping "(Clone)" gives instances the source's dock name, e.g. "Menu(Clone)" yields
		// <dock name="Menu"/>.
		string xml = string.Format( "<dock name=\"{0}\"/>", name.Replace("(Clone)", string.Empty) );
		_object = DeepThought.Neuron.generate( xml, this ) as GUIScreenDock;
	}

    void OnDrawGizmos()
    {
		Camera c = GuiCamera;
        
        if( _object != null )
            DrawGizmos( c, _object.GetNormalizedScreenRect( ScreenSpace.TLOrigin ), Color.red, EditorDrawStyle.Screen );
    }    
    
	public static Rect GetWorldSpaceRectFromCamera( Camera camera, Rect rect )
	{
		if( camera == null )
			return Rect.MinMaxRect( 0f, 0f, 0f, 0f );
		
		// Visible world height is twice orthographicSize and the offset is the view's top-left
		// corner, with rect y growing downward from it; e.g. size 5, aspect 2, rect (0.5, 0.5,
		// 0.5, 0.5) gives h=10, w=20, x=0, y=0, then a 10 by 5 size.
		float h = camera.orthographicSize * 2;
		float w = h * camera.aspect;
		
		Vector2 offset = new Vector2( -(w * 0.5f), +(h * 0.5f) );
		
		rect.x = offset.x + rect.x * w;
		rect.y = offset.y - rect.y * h;
		w *= rect.width;
		h *= rect.height;
		
		// y moves from the rect's top edge to its bottom edge, giving (0, -5, 10, 5) in that
		// example.
		rect.Set( rect.x, rect.y - h, w, h );
		
		return rect;
	}
		
	public enum EditorDrawStyle { Box, BoxCross, Text, Screen };
	
	public static void DrawGizmos( Camera camera, Rect bounds, Color color, EditorDrawStyle drawStyle )
	{
		if( camera == null )
			return;
				
        // Text outlines use half the given alpha, other styles three quarters.
        if( drawStyle == EditorDrawStyle.Text )            
            color.a *= 0.5f;
        else
            color.a *= 0.75f;			
            	
		Rect r = GetWorldSpaceRectFromCamera( camera, bounds );
        
		Vector3 v1;
		Vector3 v2;
		Vector3 v3;
		Vector3 v4;

        Gizmos.color = color;

        // Screen style pulls the bottom edge up and the right edge in by one world unit.
        if( drawStyle == EditorDrawStyle.Screen )
		{
			v1 = new Vector3( r.xMin, r.yMin + 1f, 0 );
			v2 = new Vector3( r.xMax - 1f, r.yMax, 0 );
			v3 = new Vector3( r.xMax - 1f, r.yMin + 1f, 0 );
			v4 = new Vector3( r.xMin, r.yMax, 0 );
		}
		else
		{
			v1 = new Vector3( r.xMin, r.yMin, 0 );
			v2 = new Vector3( r.xMax, r.yMax, 0 );
			v3 = new Vector3( r.xMax, r.yMin, 0 );
			v4 = new Vector3( r.xMin, r.yMax, 0 );
		}
		
		Gizmos.DrawLine( v1, v3 );
		Gizmos.DrawLine( v3, v2 );
		Gizmos.DrawLine( v2, v4 );
		Gizmos.DrawLine( v4, v1 );
		
		if( drawStyle == EditorDrawStyle.BoxCross )
		{
			color.a *= 0.5f;
			Gizmos.color = color;
	
			// The cross is centred on the box with fixed 9-unit half-extents on each axis whatever
			// the box size; the second line mirrors the first in x.
			Vector3 vc = (v1 + v2) * 0.5f;			
			Vector3 vo = new Vector3( 9, 9, 0 );
			Vector3 v1_ = vc - vo;
			Vector3 v2_ = vc + vo;
			
			Gizmos.DrawLine( v1_, v2_ );						
	
			v1_.x += vo.x * 2f;
			v2_.x -= vo.x * 2f;
			
			Gizmos.DrawLine( v1_, v2_ );						
		}
	}

}

using UnityEngine;

[ExecuteInEditMode]
public class GUIEd_TextStyle : MonoBehaviour
{
    ///
    /// Members
    ///

    public Color            outlineColor = Color.black;
    public Color            glowColor = Color.black;
    public float            aascale;
    public float            edge, outline;
    public float            outlinesize;
    public float            glowx, glowy;
    public float            glowstart, glowend;    
    public GUITextStyle     _style;    
	
	///
	/// Public Methods and Properties
	///

	public void Refresh( bool force = true )
	{
        if( _style == null )
            _style = new GUITextStyle( this );
                    
        // Lets configure shaders based on the values of active properties at runtime
        _style.ConfigureShaders();
	}
}

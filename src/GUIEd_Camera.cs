using UnityEngine;

[ExecuteInEditMode]

public class GUIEd_Camera : MonoBehaviour 
{
	public bool							bakeCamera;
	public Rect							pixelRect;
	public RenderTexture				bakeTarget;
	
	private float						_screenWidth;
	private float						_screenHeight;
	
	private void Start()
	{
		transform.position = new Vector3(-0.5f, 0.5f, -1.0f);
		
		if (Application.isPlaying)
		{
			this.enabled = false;
			camera.enabled = false;
			return;
		}

		Refresh();
	}
	
	public float Width
	{
		get { return _screenWidth; }
	}
	
	public float Height
	{
		get { return _screenHeight; }
	}
	
	public void Refresh()
	{
		//because the aspect ratio calculations are wrong, adding an extra pixel to width/ height seems to fix it
		_screenWidth = Screen.width + 1;
		_screenHeight = Screen.height + 1;
		
		if (bakeCamera)
		{
			camera.cullingMask = 1 << LayerMask.NameToLayer ("GUIBake");
			//this is for synthesizing a non-standard resolution texture from a camera;
			camera.pixelRect = pixelRect;
			camera.targetTexture = bakeTarget;
		}
		else
		{
			camera.cullingMask = 1 << LayerMask.NameToLayer ("GUI");
		}		
		
		camera.orthographic = 	true;
		camera.orthographicSize = (_screenHeight * 0.5f);
		
		camera.depth 			= 10f;
		camera.clearFlags 		= CameraClearFlags.Depth;
		camera.nearClipPlane 	= 0.0f;
		camera.farClipPlane		= 102f;
		camera.rect 	= new Rect(0.0f, 0.0f, 1.0f, 1.0f);		// normalised
		camera.backgroundColor 	= Color.clear;
		
		// offset position to match the system on a per-pixel basis
		camera.transform.position = new Vector3(-0.5f, 0.5f, -1.0f);
	}
}

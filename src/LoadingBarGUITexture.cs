//This GUIText can decide how many % of a barTexture (eg. a 100px ProgressBar) should be displayed
//the barTexture should have its center pivot at the left-most side!

using UnityEngine;

/// <summary>
/// Draws a splash image and a loading bar with OnGUI. The bar is covered by a one-pixel texture
/// stretched to a rectangle, and that cover slides right as the progress grows, showing the bar
/// underneath. The object survives scene loads, and only the first instance is kept.
/// </summary>
public class LoadingBarGUITexture : MonoBehaviour
{
	public Texture splashTexture;
	public Texture barTexture;
	Texture2D barCoverTexture; // has to be 1 px so we can scale it
	
	public float initialWidth;
	public float initialHeight;
	
	public Color barCoverCol;
	
	/// <summary>
	/// -1 marks that no x position has been stored yet. The first layout pass stores it, so later
	/// screen-size changes do not move the bar horizontally.
	/// </summary>
	float _initialX = -1;
	
	float _lastProgress = 0f;
	
	
	//defaults
	Rect splashRect = new Rect(-512, -384, 1024, 768);
	Rect barRect = new Rect(-120.8f , -300f, 254.92f, 26f); 
	Rect barCoverRect = new Rect(-120.8f , -300f, 254.92f, 26f);

	bool doShowBar = true;


	static bool shownAlready = false;
	
	void Awake ()
	{
		// The static flag makes any later copy destroy itself.
		if (shownAlready)
		{
			Destroy(gameObject);
			return;
		}
		shownAlready = true;
		
		// Stops the screen from dimming or sleeping.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	
		useGUILayout = false;
		setUpSplashRect();
		setUpBarRects();
		
		DontDestroyOnLoad(gameObject);
		
		// create cover texture
		barCoverTexture = new Texture2D(1, 1);
		// The colour is read only here, so changing barCoverCol later does not change the cover.
		barCoverTexture.SetPixel(0, 0, barCoverCol);
		barCoverTexture.Apply();
	}
	
	void setUpBarRects()
	{
		// we use this rect as a reference to calculate scale and positions
		Rect bRect =new Rect(-120.8f , -300f, 254.92f, 26f);
		
		// these two are used when the bar itself is active
		// we just use these to scale so we know where the bar should be in relation to the center of the screen
		// do these calculations with a function so we can reuse logic
		float ar = bRect.width / bRect.height;
		// This ratio compares the design size with the screen size. With initialWidth 1024 on a
		// 2048-pixel-wide screen it is 0.5, so the width of 254.92 becomes 509.84.
		float normXRatio = initialWidth / Screen.width;
		float normYRatio = initialHeight / Screen.height;

		float origH = bRect.height/ normYRatio;
		float origW = bRect.width/normXRatio;
		float origX = bRect.x/normXRatio;
		float origY = bRect.y/normYRatio;
		
		if (_initialX == -1)
		{
			_initialX = origX;
		}
		
		// The bar sits at 90% of the screen height, with x measured from the horizontal centre.
		barRect = new Rect(_initialX + Screen.width/2f, Screen.height*0.9f, origW, origH);
		// The cover is shifted by progress times the bar's drawn width, so at 1 it clears the bar.
		barCoverRect = new Rect(_initialX + _lastProgress * origW + Screen.width/2f, Screen.height*0.9f, origW, origH);
	}
	
	void setUpSplashRect()
	{
		float width = 100f;
		// The splash is always 100 pixels wide and keeps its aspect ratio, so a 1024x768 texture
		// is drawn 75 pixels tall, centred on the screen.
		float height = width * ((float)splashTexture.height / (float)splashTexture.width);
		
		splashRect = new Rect((Screen.width - width)/2, (Screen.height - height)/2, width, height);
	}
	
	public void SetWidthPercentage (float p)
	{
		p = Mathf.Clamp01(p);
		
		_lastProgress = p;
		
		setUpBarRects();
	}

	public bool visible
	{
		set {
			doShowBar = value;	
		}
		get {
			return doShowBar;	
		}
	}
	
	void OnGUI()
	{		
		if(!doShowBar)
			return;
		
		// The rectangles are rebuilt on every GUI pass so they follow changes in screen size.
		setUpBarRects();
		setUpSplashRect();
		
		
		GUI.DrawTexture(splashRect, splashTexture);
		GUI.DrawTexture(barRect , barTexture);
		GUI.DrawTexture(barCoverRect, barCoverTexture);
	}
	
}

/*
 * Boots the node hierarchy once per session and then forwards Unity's frame callbacks to it. Awake
 * keeps only one instance, checks the page domain, and then either wipes the scene and throws or
 * marks the object to survive scene loads. Start sizes the asset counters and launches
 * LoadPrefabs. LoadPrefabs builds the root from rootXml, can add an uplink node, and creates the
 * prefab arrays in a fixed order, advancing a loading bar and honouring a pause hook between each.
 * It then initialises the scene and signals completion. The tick callbacks stay idle until the
 * root exists, and quitting saves through facades.
 */
using System;
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(XMLLoaderBehaviour))]
public sealed class DeepThoughtBehaviour:MonoBehaviour
{
    /// <summary>
    /// Callback that loadResourceGroup or LoadResourceGroup invokes when a group request is done or
    /// has nothing to do.
    /// </summary>
    public delegate void ReturnFunction();

    public TextAsset rootXml;
    public bool createUplink;
    public int uplinkPort = 2012;
    public GameObject[] preInitialisationPrefabs;
    public GameObject[] delayedInitialisationPrefabs;
    public GameObject[] launchPrefabs;
    public GameObject[] launchPrefabs_Web;
    public GameObject[] launchPrefabs_Mobile;
    public SignalSender onDeepThoughtLoadComplete;
    /// <summary>
    /// Named groups of Resources paths that loadResourceGroup instantiates on demand; a group whose
    /// hasBeenLoaded is already set is not loaded again.
    /// </summary>
    public ResourceGroup[] signalLoadedResourcePrefabs; 
    /// <summary>
    /// Other code can set this to hold LoadPrefabs between steps. LoadPrefabs itself sets it to
    /// true after the pre-initialisation prefabs, so loading stalls there until something clears
    /// it.
    /// </summary>
    public static bool DO_PAUSE_ASSET_LOADING = false;
    /// <summary>
    /// Copied from DO_PAUSE_ASSET_LOADING on every pass of a wait loop, so other code can tell the
    /// loader is sitting at a waiting point.
    /// </summary>
    public static bool HAS_PAUSED = false;
    
	public string[] trustedDomains;
	/// <summary>
	/// Set in Awake for the editor, iPhone and Android players; when true, CheckTrustedDomains
	/// skips the URL test.
	/// </summary>
	bool allowAllDomains = false;

    private DeepThoughtRoot _rootNode;
    private XMLLoaderBehaviour _xmlLoader;

    private static bool _isLoadFinished = false;
    private static bool _disableSaveOnExit = false;
    /// <summary>
    /// Counts only the pre-initialisation, launch and delayed prefabs; web launch prefabs are
    /// created but add to neither this total nor assetsLoaded.
    /// </summary>
    private static int totalAssetsToLoad = 0;
    private static int assetsLoaded = 0;
	private bool _illegalDomain = false;
	
	public static float LoadProgress
	{
		get
		{
			// Fraction of counted prefabs created so far, and 0 before Start sets the total; for
			// example, 3 created out of 12 gives 0.25.
			return (totalAssetsToLoad == 0)? 0f : Mathf.Clamp01((float)assetsLoaded / (float)totalAssetsToLoad);
		}
	}

    /// <summary>
    /// Sets the flag that makes OnApplicationQuit skip saving, then asks the hosting page through
    /// JavaScript to reload.
    /// </summary>
    public static void DebugQuitWithoutSaving()
    {
        _disableSaveOnExit = true;
        Application.ExternalEval("window.location.reload()");
    }

    public DeepThoughtRoot RootNeuron
    {
        get { return _rootNode; }
    }

    public XMLLoaderBehaviour XMLLoader
    {
        get
        {
            // Looked up on first use and cached; RequireComponent keeps the component on this
            // object.
            if (_xmlLoader == null)
                _xmlLoader = GetComponent<XMLLoaderBehaviour>();
            return _xmlLoader;
        }
    }

    public static bool IsLoadFinished
    {
        get { return _isLoadFinished; }
    }
	
	/// <summary>
	/// Returns true when the check is waived (debug build, editor or allowAllDomains) or when no
	/// domains are configured. Otherwise it strips the http or https scheme and everything from the
	/// first slash, leaving the host. The host must end with one of trustedDomains, so it is a
	/// suffix test and subdomains of a trusted entry also pass.
	/// </summary>
	private bool CheckTrustedDomains()
	{
		if(Debug.isDebugBuild || Application.isEditor || allowAllDomains)
		{
			Debug.Log ("Not Checking Trusted Domains");
			return true;
		}
		
		if( trustedDomains == null || trustedDomains.Length == 0 )
			return true;
	
		foreach(string trustedDomain in trustedDomains)
		{	
			string currentDomain = Application.absoluteURL.Replace("https://",string.Empty);
			currentDomain = currentDomain.Replace("http://",string.Empty);
			int firstForwardSlash = currentDomain.IndexOf('/');
			currentDomain = currentDomain.Substring(0,firstForwardSlash);
			Debug.Log ("Checking Domain: " + currentDomain);
			if(currentDomain.EndsWith(trustedDomain))
			{
				Debug.Log ("Application is running on allowed domain: " + trustedDomain);
				return true;
			}
		}
		
		return false;
	}

    private void Awake()
    {
        // Set before CheckTrustedDomains runs below, so mobile and editor players never reach the
        // URL test.
        allowAllDomains = Application.isEditor || (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android);

        // The count includes this instance, so finding more than one means another copy exists;
        // this whole GameObject is then destroyed and Awake stops before the domain check.
        var instances = FindSceneObjectsOfType(typeof(DeepThoughtBehaviour)) as DeepThoughtBehaviour[];
        if (instances.Length > 1)
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("Deep Thought already initialised: skipping " + gameObject.name);
            }
            Destroy(gameObject);
            return;
        }
		
		if(!CheckTrustedDomains())
		{
			// On a failed check every other GameObject is destroyed at once. _illegalDomain then
			// makes Start, Update, LateUpdate, OnDrawGizmos and OnApplicationQuit do nothing, and
			// the exception ends Awake.
			var gameObjects = FindSceneObjectsOfType(typeof(GameObject)) as GameObject[];
			foreach(GameObject go in gameObjects)
			{
				if(go != this.gameObject)
				{
					DestroyImmediate(go);
				}
			}
			_illegalDomain = true;
			
			
			throw new Exception("ILLEGAL DOMAIN");
		}
		else
		{
			// Keeps the framework object alive across scene loads, so a later scene carrying
			// another copy hits the duplicate check above.
			DontDestroyOnLoad(gameObject);
		}
    }


    private void Start()
    {
		if(_illegalDomain)
			return;
		
        // Sets the denominator for LoadProgress before any prefab is created; the static
        // assetsLoaded is not reset by this code.
        totalAssetsToLoad = preInitialisationPrefabs.Length + delayedInitialisationPrefabs.Length + launchPrefabs.Length;
        StartCoroutine(LoadPrefabs());
    }

    private void OnApplicationQuit()
    {
		if(_illegalDomain || _disableSaveOnExit)
		{
			return;
		}
		
		Debug.Log("User Quit: Saving Locally!");
		
		if(Facades<SaveDataFacade>.Instance != null)
			Facades<SaveDataFacade>.Instance.SaveAll();
		if(Facades<TrackingFacade>.Instance != null)
			Facades<TrackingFacade>.Instance.EndSession();
    }

    /// <summary>
    /// Instantiates the prefab and, when the new object carries a GUIEd_Screen, calls its
    /// Initialise at once.
    /// </summary>
    private void CreatePrefab(GameObject prefab)
    {
        var instance = Instantiate(prefab) as GameObject;
        var screenObj = instance.GetComponent<GUIEd_Screen>();
        if (screenObj != null)
            screenObj.Initialise();
    }

    /// <summary>
    /// Runs as a coroutine so each step lands on its own frame and the loading bar can redraw
    /// between steps. Each bar step is 1 / (counted prefabs + web prefabs + 2); the two extras are
    /// root initialisation and scene initialisation. For example, 3 + 4 + 2 + 1 prefabs plus 2
    /// gives steps of 1/12, and after all twelve steps the bar reaches 1.
    /// </summary>
    private IEnumerator LoadPrefabs()
    {

        yield return new WaitForEndOfFrame();
        // Broadcast to components on this GameObject before the tree exists; with SendMessage's
        // default options, Unity logs an error if no component handles it.
        gameObject.SendMessage("BindApplicationNeurons");

		LoadingBarGUITexture loadingBar = FindObjectOfType(typeof(LoadingBarGUITexture)) as LoadingBarGUITexture;
		yield return new WaitForEndOfFrame();
		
		bool doAbortLoad = false;

        try
        {
            // An exception here leaves _rootNode null and ends the coroutine, so Update and
            // LateUpdate stay idle and no prefab is created.
            _rootNode = DeepThought.Neuron.generate(rootXml.text) as DeepThoughtRoot;
        }
        catch (Exception e)
        {
            if (Debug.isDebugBuild)
            {
                Debug.LogError("Problem initialising Deep Thought hierarchy: " + e);
            }
            _rootNode = null;
			// A flag is used because C# forbids yield inside a catch block, so the yield break
			// sits after the try.
			doAbortLoad = true;
        }
		if(doAbortLoad)
		{
			yield break;
		}
		 
		yield return new WaitForEndOfFrame();
        // Initialise uplink if specified
        if (createUplink)
        {
            try
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("Attempting Deep Thought Inspector Uplink on port " + uplinkPort);
                }

                // Adds an UplinkFacade child pointed at localhost on uplinkPort; a failure is only
                // logged, and loading continues without it.
                _rootNode.add(string.Format("<UplinkFacade name=\"uplinkFacade\" host=\"localhost\" port=\"{0}\"/>", uplinkPort));
                if (Debug.isDebugBuild)
                {
                    Debug.Log("Deep Thought Inspector initialised on uplink port " + uplinkPort);
                }
            }
            catch (Exception e)
            {
                if (Debug.isDebugBuild)
                {
                    Debug.LogWarning("Problem Initialising Uplink, is the inspector listening? : \n"  + e);
                }
            }
        }

        // The +2 covers root initialisation and scene initialisation, which advance the bar but
        // not assetsLoaded.
        int totalPrefabs = preInitialisationPrefabs.Length + launchPrefabs.Length + delayedInitialisationPrefabs.Length+2;
        
        totalPrefabs += launchPrefabs_Web.Length;
        
        float progInc = 1f / totalPrefabs;
        float prog = 0f;

        if (Debug.isDebugBuild)
        {
            Debug.Log("Loading Prefabs");
        }
		
		if(loadingBar != null)
        	loadingBar.SetWidthPercentage(prog);

        foreach (var prefab in preInitialisationPrefabs)
        {
            CreatePrefab(prefab);
			if(loadingBar != null)
			{
            	prog += progInc;
            	loadingBar.SetWidthPercentage(prog);
			}
            assetsLoaded++;

            yield return new WaitForEndOfFrame();
            // Waits at least one frame, then keeps waiting while DO_PAUSE_ASSET_LOADING is true,
            // copying the flag into HAS_PAUSED on each pass; every prefab loop below repeats this.
            do
            {
                HAS_PAUSED = DO_PAUSE_ASSET_LOADING;
                yield return new WaitForEndOfFrame();
            }
            while (DO_PAUSE_ASSET_LOADING);
        }
        // Forces a pause: the root is initialised next, but the wait loop after it spins until
        // other code clears the flag, holding back the launch prefabs.
        DO_PAUSE_ASSET_LOADING = true;

        // Runs after every pre-initialisation prefab exists and before any launch prefab is
        // created.
        _rootNode.Initialise(this);
		if(loadingBar != null)
		{
	        prog += progInc;
		    loadingBar.SetWidthPercentage(prog);
		}
		
		
		yield return new WaitForEndOfFrame();
        do
        {
            HAS_PAUSED = DO_PAUSE_ASSET_LOADING;
            yield return new WaitForEndOfFrame();
        }
        while (DO_PAUSE_ASSET_LOADING);

        foreach (var prefab in launchPrefabs)
        {
            Debug.Log("Loading " + prefab.name);
            CreatePrefab(prefab);
			
			if(loadingBar != null)
			{
				prog += progInc;
				loadingBar.SetWidthPercentage(prog);
			}
            assetsLoaded++;
			
			
            yield return new WaitForEndOfFrame();
            do
            {
                HAS_PAUSED = DO_PAUSE_ASSET_LOADING;
                yield return new WaitForEndOfFrame();
            }
            while (DO_PAUSE_ASSET_LOADING);
        }

        foreach (var prefab in delayedInitialisationPrefabs)
        {
            CreatePrefab(prefab);
			
			if(loadingBar != null)
			{
	            prog += progInc;
    	        loadingBar.SetWidthPercentage(prog);
			}
			assetsLoaded ++;
			
            yield return new WaitForEndOfFrame();
            do
            {
                HAS_PAUSED = DO_PAUSE_ASSET_LOADING;
                yield return new WaitForEndOfFrame();
            }
            while (DO_PAUSE_ASSET_LOADING);
        }


        // Web launch prefabs are created on every platform and never add to assetsLoaded, so
        // LoadProgress ignores them.
        foreach (var prefab in launchPrefabs_Web)
        {
            CreatePrefab(prefab);
			if(loadingBar != null)
			{
            	prog += progInc;
            	loadingBar.SetWidthPercentage(prog);
			}

            yield return new WaitForEndOfFrame();
            do
            {
                HAS_PAUSED = DO_PAUSE_ASSET_LOADING;
                yield return new WaitForEndOfFrame();
            }
            while (DO_PAUSE_ASSET_LOADING);
        }

        // Set before scene initialisation, so IsLoadFinished already reads true while
        // PelrenorSceneInitialise.Initialise runs.
        _isLoadFinished = true;

        // Initialise scene
        GetComponent<PelrenorSceneInitialise>().Initialise();
        if (loadingBar != null)
        {
            prog += progInc;
            loadingBar.SetWidthPercentage(prog);
        }
        if (Debug.isDebugBuild)
        {
            Debug.Log("Loading Complete");
        }

        // Kill XML, don't need it any more
        DeepThought.Xml.Release();

        Resources.UnloadUnusedAssets();
        GC.Collect();

        // Listeners are signalled last, after scene initialisation and the unload and collection
        // above.
        onDeepThoughtLoadComplete.SendSignals(this);
        yield return null;
    }

    /// <summary>
    /// Only the first group with a matching name is considered. An unloaded match starts
    /// LoadResourceGroup, which calls the callback when it finishes. An already loaded match, or no
    /// match at all, calls the callback at once.
    /// </summary>
    public void loadResourceGroup(string groupName, ReturnFunction onResourcePrefabListLoadCompleteFunction)
    {
        foreach (ResourceGroup resourceGroup in signalLoadedResourcePrefabs)
        {
            if (resourceGroup.name == groupName)
            {
                if (resourceGroup.hasBeenLoaded)
                {
                    break;
                }
                StartCoroutine(LoadResourceGroup(resourceGroup, onResourcePrefabListLoadCompleteFunction));
                return;
            }
        }
        // if all else fails, return without loading any resource groups at all
        if (onResourcePrefabListLoadCompleteFunction != null )
            onResourcePrefabListLoadCompleteFunction();
    }

    /// <summary>
    /// Loads and instantiates each path in order, one frame apart, then marks the group loaded and
    /// calls the callback; a null or empty path list still marks the group loaded.
    /// </summary>
    IEnumerator LoadResourceGroup(ResourceGroup resourceGroup, ReturnFunction onResourcePrefabListLoadCompleteFunction)
    {
        if (resourceGroup.resourceLocations != null && resourceGroup.resourceLocations.Length > 0)
        {
            foreach (string resourceLocation in resourceGroup.resourceLocations)
            {
                GameObject resourcePrefab = Resources.Load(resourceLocation) as GameObject;
                yield return new WaitForEndOfFrame();
                Instantiate(resourcePrefab);
                yield return new WaitForEndOfFrame();
            }
        }

        resourceGroup.hasBeenLoaded = true;
        if (onResourcePrefabListLoadCompleteFunction != null)
            onResourcePrefabListLoadCompleteFunction();
    }

    /// <summary>
    /// Ticks the node tree each frame only once LoadPrefabs has created the root; the root itself
    /// also ignores ticks until its Initialise has run.
    /// </summary>
    private void Update()
    {
		if(_illegalDomain)
			return;
		
		if (_rootNode == null)
        {
            return;
        }

        _rootNode.Update();
    }

    private void LateUpdate()
    {
		if(_illegalDomain)
			return;
		if (_rootNode == null)
        {
            return;
        }

        _rootNode.LateUpdate();
    }

    private void OnGUI()
    {
		if(_illegalDomain)
			return;
		if (_rootNode == null || Event.current.type == EventType.Repaint)
        {
            return;
        }

        _rootNode.GUIEvent();
    }

    private void OnDrawGizmos()
    {
		if(_illegalDomain)
			return;
		if (_rootNode == null)
        {
            return;
        }

        _rootNode.DrawGizmos();
    }
}

/*
 * Manages the GUI layout node in the DeepThought neuron tree. On construction it loads the fonts
 * under its "fonts" child, records Unity's screen size and registers itself with Facades as the
 * GUILayoutFacade instance. onMessage dispatches incoming messages by name: location changes
 * decide which screen docks under the "root" child are active and interactive, localisation
 * loading initialises fonts, and ticks keep the fullscreen flag in step with Screen.fullScreen.
 * ToggleFullscreen points a named relay in the tick list at this node when entering fullscreen and
 * clears the relay's target when leaving.
 */
using UnityEngine;
using DeepThought;

	/// <summary>
	/// 
	/// Description : The GUILayout Facade class
	/// Note        : This class uses lowerCamelCase
	/// 
	/// </summary>
	///  
	public class GUILayoutFacade : Neuron
	{
		/// <summary>
		/// Each value maps to one of the four prebuilt messages that SendMessage passes down from a
		/// given root.
		/// </summary>
		public enum Message {	Activate,
								Deactivate,
								Interactive,
								NonInteractive };

		#region private fields
		
		private bool _interactive = true;
		
		private Neuron _fonts;
		private Material _debugMaterial;
		
		private float _screenWidth;
		private float _screenHeight;
		/// <summary>
		/// Captured once from Screen in Initialise and restored by ToggleFullscreen when leaving
		/// fullscreen.
		/// </summary>
		private float _defaultScreenWidth;
		private float _defaultScreenHeight;
		private bool _fullscreen;
		/// <summary>
		/// Set only by BeginUpdating and cleared only by EndUpdating, so repeated calls in the same
		/// state do nothing.
		/// </summary>
		private bool _updating; 
		
		#endregion
		
		#region constructor	

		/// <summary>
		/// Built once per instance and reused on every SendMessage call instead of creating a
		/// message each time.
		/// </summary>
		private Neuron _activateMessage = Extensions.CreateMessage("activate", "down");
		private Neuron _deactivateMessage = Extensions.CreateMessage("deactivate", "down");
		private Neuron _interactiveMessage = Extensions.CreateMessage("interactive", "down");
		private Neuron _noninteractiveMessage = Extensions.CreateMessage("noninteractive", "down");
	
		public GUILayoutFacade (Neuron parent, CreationParameters parameters) : base (parent, parameters)
		{			
			// Must be assigned before Initialise, which iterates this child to load the fonts.
			_fonts = getChild("fonts");
			
			getChild("debugMaterial");
			
			Initialise();
			Facades<GUILayoutFacade>.Register(this);
		}
		
		#endregion

		#region public properties
		
		public float ScreenWidth {
			get { return _screenWidth; }
		}
		
		public float ScreenHeight {
			get { return _screenHeight;	}
		}
		
		public bool Fullscreen {
			get { return _fullscreen; }
		}
		
		public bool interactive {
			get { return _interactive; }
			set { _interactive = value; }
		}
		
		#endregion
		
		#region public methods
		/// <summary>
		/// A messageType outside the four enum cases sends nothing.
		/// </summary>
		public void SendMessage(Neuron root, Message messageType, string param = null) {
			switch ( messageType )
			{
				case Message.Activate:		
					root.message(_activateMessage);
					break;
				case Message.Deactivate:		
					root.message(_deactivateMessage);
					break;
				case Message.Interactive:		
					root.message(_interactiveMessage);
					break;
				case Message.NonInteractive:		
					root.message(_noninteractiveMessage);
					break;
			}
		}

		public Material debugMaterial {
			get { return _debugMaterial; }
		}
		
		#endregion
		
		/// <summary>
		/// Registers the type tags, such as "uiobj" and "dock", under which NeuronFactoryStore
		/// creates these classes.
		/// </summary>
		public static void StaticInitialise(){
			NeuronFactoryStore.add<GUIObject>("uiobj");
			NeuronFactoryStore.add<GUIScreenDock>("dock");
			NeuronFactoryStore.add<GUILoader>("GUILoader");
			NeuronFactoryStore.add<GUIFont>("GUIFont");
			NeuronFactoryStore.add<Neuron>("default");
			NeuronFactoryStore.add<GUIInputButton>("button");
			NeuronFactoryStore.add<GUIScrollArea>("scrollarea");
			NeuronFactoryStore.add<GUIDragger>("dragger");
			NeuronFactoryStore.add<KeyboardShortcuts>("KeyboardShortcuts");
			GUIObject.StaticInitialise();
		}
		
		#region private methods
		
		public void AddScreenDock(GUIScreenDock dock){
			Debug.Log("GUILayoutFacade: Adding screen doock to root [" + dock.getName() + "]");
			// Docks become children of "root", the path GetDock uses to find them by name.
			getChild("root").add(dock);
		}
		
		/// <summary>
		/// Null, empty or unknown names return without doing anything; otherwise the dock node is
		/// killed and the GameObject behind its MonoScreen is destroyed.
		/// </summary>
		public void RemoveScreenDock(string name){
			GUIScreenDock dock = GetDock(name);
			if(dock == null){
				return;
			}
			dock.kill();
			MonoBehaviour.Destroy(dock.MonoScreen.gameObject);
		}
		
		public override void onMessage (Neuron messageItem, Neuron resultItem)
		{
			// The base class handles the message first, then the name selects the layout-specific
			// handling.
			base.onMessage (messageItem, resultItem);
			
			switch (messageItem.getName())
			{
			case "guiRepaint":
				Repaint();
				break;
			case "postRender":
				PostRender();
				break;
			case "onLocationChange":
				OnLocationChange(messageItem);
					break;
			case "sendMessageToScreen":
				SendMessageToScreen(messageItem);
					break;
			case "onLocalisationLoaded":
					OnLocalisationLoaded(false);
					break;
			case TICK_STRING:
					// Runs only while the tick relay targets this node, which BeginUpdating sets
					// up when entering fullscreen.
					UpdateFullscreen();
					break;
			}
		}
		
		private void Initialise(){
			
			
			Debug.Log("Initialising GUI Layout");
			// Precache the fonts
			foreach( Neuron font in _fonts )
			{
				if (font is GUIFont)
				{
					(font as GUIFont).LoadAndInitialise();
				}
			}
			
			// default them to the unity resolution 
			if(Application.isPlaying){
				_defaultScreenWidth = Screen.width;
				_defaultScreenHeight = Screen.height;
				SetScreenDimensions( Screen.width, Screen.height );
				_fullscreen = false;
			}

		}
		
		/// <summary>
		/// Keeps _fullscreen in step with the platform. For example, if _fullscreen is true and
		/// Screen.fullScreen is false, ToggleFullscreen restores the default size and stops
		/// updating.
		/// </summary>
		private void UpdateFullscreen()
		{
			if (_fullscreen != Screen.fullScreen)
			{
				ToggleFullscreen();
			}
		}
		
		private string RelayName 
		{
			// For a node named "layout" this gives "layout_relay", so BeginUpdating and
			// EndUpdating always find the same relay.
			get { return string.Format("{0}_relay", getName()); } 
		}

		private void BeginUpdating()
		{
			if (_updating)
				return;
				
			Neuron tickRelay = Facades<DeepThoughtRoot>.Instance.GetTickRelayList();
			
			// Reuses an existing relay with this name and creates one in the tick list only when
			// none is found.
			Relay relay = tickRelay.tryGetChild(RelayName) as Relay;
			
			if (relay == null)
				relay = Extensions.CreateNode(RelayName, "relay", tickRelay, string.Empty) as Relay;
			
			relay.SetTarget(this);
			
			_updating = true;
		}
		
		private void EndUpdating()
		{	
			if (!_updating)
				return;
				
			Neuron tickRelay = Facades<DeepThoughtRoot>.Instance.GetTickRelayList();
			
			Relay relay = tickRelay.tryGetChild(RelayName) as Relay;
			
			// Only the relay's target is cleared and the node is kept, so a later BeginUpdating
			// can reuse it.
			if (relay != null)
				relay.SetTarget(null);

			_updating = false;		
		}

		public void ToggleFullscreen()
		{
			if ( _fullscreen )
			{
				SetScreenDimensions( _defaultScreenWidth, _defaultScreenHeight );
				_fullscreen = false;
				EndUpdating();
			}
			else
			{
				
				// get the screen resolutions from the player settings
				Resolution[] resolutions = Screen.resolutions;
				
				if(Debug.isDebugBuild){
					// log the avaliable screen resolutions
					foreach (Resolution r in resolutions)
					{
						Debug.Log( string.Format("Layout Facade: supported full screen res: [{0}, {1}]", r.width, r.height ));
					}
					
					Debug.Log("Selecting highest screen resolution ...");
				}
				
				// select the highest reolution
				Resolution newRes = resolutions[resolutions.Length-1];
				
				SetScreenDimensions( newRes.width, newRes.height );
				_fullscreen = true;
				BeginUpdating();

			}
			
			// Applies the dimensions chosen above after either branch, truncating them to whole
			// pixels.
			Screen.SetResolution((int)_screenWidth, (int)_screenHeight, _fullscreen);
			
			// iterate through root docks and do a refresh (to ensure positions update correct based on current screen dimensions)
			foreach(Neuron dockItem in getChild("root")){
				GUIScreenDock dock = dockItem as GUIScreenDock;
				if(dock != null){
					dock.MonoScreen.Refresh();
				}
			}
			
			 // make sure overlay is displaying correctly after fullscreen toggle
			GUIScreenDock current = GetDock(Facades<FlowFacade>.Instance.CurrentLocation);
			GUIScreenDock previous = GetDock(Facades<FlowFacade>.Instance.PreviousLocation);
			
			// When the current dock overlays the previous one, the previous dock is shown again
			// beneath it and accepts input only if the current dock is not modal.
			if((previous!=null) && (current!=null) && current.overlay){
				// re-enable the dock we're overlaying			
				previous.active = true;
				previous.interactive =  !current.modal;
				previous.MonoScreen.SendRefreshMessage();
			}
			
			if(current!=null){
				// re-enable the current dock			
				current.active = true;
				current.MonoScreen.SendRefreshMessage();
			}
			Facades<GUIRenderFacade>.Instance.Refresh();
			
		}
		
		/// <summary>
		/// Reads the "screen" and "unityMessage" fields of the message, enables the dock's
		/// MonoScreen and passes the Unity message to it; DontRequireReceiver avoids an error when
		/// nothing handles it.
		/// </summary>
		private void SendMessageToScreen(Neuron messageItem){
			string screenName = messageItem.getText("screen");
			GUIScreenDock dock = GetDock(screenName);
			if(dock != null && dock.MonoScreen != null){
				dock.MonoScreen.enabled = true;
				dock.MonoScreen.SendMessage(messageItem.getText("unityMessage"), SendMessageOptions.DontRequireReceiver);
			}else{
				Debug.LogWarning(screenName + " not found, or has no mono screen");
			}
		}
		
		/// <summary>
		/// Stores the values only; the window is resized by Screen.SetResolution in
		/// ToggleFullscreen.
		/// </summary>
		public void SetScreenDimensions(float width, float height){
			if(Debug.isDebugBuild){
				Debug.Log(string.Format("Layout Facade: Set Screen Dimensions to [{0}, {1}]", (int)width, (int)height));
			}
			_screenWidth = width;
			_screenHeight = height;
		}
		
		private void Repaint()
		{
		}
		
		private void PostRender()
		{
		}
		
		/// <summary>
		/// Decides dock visibility on a flow transition. A solo current dock hides every other dock
		/// under "root". Otherwise the previous dock is hidden unless the current dock is an
		/// overlay, or both docks are modal. A modal overlay over a non-modal dock leaves that dock
		/// visible but non-interactive. A non-modal overlay leaves it visible and interactive.
		/// </summary>
		private void OnLocationChange(Neuron messageItem){
			string previousLocation = messageItem.getText("previousLocation");
			string currentLocation = messageItem.getText("currentLocation");
			string link = messageItem.getText("link");
			Debug.Log(string.Format("GUI Layout Facade: Flow Location Has Changed From {0} to {1} via link {2}", previousLocation, currentLocation, link));
			GUIScreenDock previous = GetDock(previousLocation);
			GUIScreenDock current = GetDock(currentLocation);
			
			// disable the document(s) comming out, i.e. anything
			// other than the current node
			if(current != null){
				
				// disable screen dock display elements
				if(current.solo){
					
					// smash out all currently open screens
					foreach(GUIScreenDock dock in getChild("root")){
						if(dock != current){
							dock.active = false;
							dock.interactive = false;
						}
					}
					
				}else if(previous != null){
					if(!current.overlay || (previous.modal && current.modal)){
						previous.active = false;
					}
					
					if(current.modal){
						if(previous.active){
							previous.interactive = false;
						}
					}
				}
				
				// (re)enable the current overlay
				if(!current.active){
					current.active = true;
				}
				
				// (re) enable current overlay interactivity
				if(!current.interactive){
					current.interactive = true;
				}
				
				// enable the mono screen
				if(current.MonoScreen != null){
					current.MonoScreen.enabled = true;
				
					// Sends the previous location and the link as a string array to the screen's
					// GameObject; no error is raised if nothing handles OnLocationChange.
					current.MonoScreen.gameObject.SendMessage("OnLocationChange", new string[]{previousLocation, link}, SendMessageOptions.DontRequireReceiver);
				}
			}else{
				Debug.LogWarning("Current dock was null via link " + link);
			}
		}
		
		/// <summary>
		/// onMessage calls this with force false, so it does nothing outside play mode; passing
		/// true initialises the fonts anyway. Asset loading is unpaused only after every font has
		/// been initialised.
		/// </summary>
		public void OnLocalisationLoaded(bool force = false){
			
			if(!Application.isPlaying && !force){
				return;
			}

			Debug.Log("Initialising Fonts");
			// Precache the fonts
			foreach( Neuron font in _fonts )
			{
				if (font is GUIFont)
				{
					(font as GUIFont).Initialise();
				}
			}
			DeepThoughtBehaviour.DO_PAUSE_ASSET_LOADING = false;
		}
		
		#endregion
		
		/// <summary>
		/// Null or empty names return null; otherwise "root/name" is looked up, and a node that is
		/// not a GUIScreenDock also gives null.
		/// </summary>
		public GUIScreenDock GetDock(string name){
			if(name == null || name == string.Empty){
				return null;
			}
			string path = string.Format("root/{0}", name);
			Neuron node = tryGetNeuron(path);
			
			return node as GUIScreenDock;
		}
		
		/// <summary>
		/// Searches the font children in order and returns the first GUIFont whose _pFontName
		/// matches; when none match it logs a warning and returns null.
		/// </summary>
		public GUIFont GetFont (string fontName)
		{
			if(_fonts.numChildren > 0)
			{
				foreach( Neuron fontItem in _fonts )
				{
					if (fontItem is GUIFont)
					{
						GUIFont font = (fontItem as GUIFont);
						if(font._pFontName == fontName){
							return font;
						}
					}
				}
			}
			
			Debug.LogWarning("CAH - GUILayoutFacade::GetFont - the font requested can not be found. Font Name: " + fontName);
			return null;
		}

		/// <summary>
		/// Write-only: setting it enables or disables the "gui00" camera of the render facade.
		/// </summary>
		public bool visible 
		{
			set
			{
				Facades<GUIRenderFacade>.Instance.GetCamera("gui00").enabled = value;
			}
		}
	}

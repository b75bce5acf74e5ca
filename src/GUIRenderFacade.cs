/*
 * Keeps the GUI cameras and the materials the GUI meshes share. Each child of "guiCameras" (other
 * than its "guiCamStartDepth" setting) names a screen camera made at construction; AddCamera makes
 * more. Cameras are orthographic with one world unit per pixel and the origin at the screen centre.
 */
using UnityEngine;
using System.Collections.Generic;
using DeepThought;

public class GUIRenderFacade : Neuron
{
	private const string START_DEPTH = "guiCamStartDepth";

	private Neuron _guiCameras;
	private Dictionary<string, Camera> _cameras = new Dictionary<string, Camera>();
	private List<Camera> _screenCameras = new List<Camera>();
	private Dictionary<string, Material> _materials = new Dictionary<string, Material>();

	public GUIRenderFacade(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		_guiCameras = getChild("guiCameras", true);
		List<Neuron> cameras = new List<Neuron>();
		_guiCameras.getChildren(cameras);
		foreach (Neuron camera in cameras)
		{
			if (camera.getName() != START_DEPTH)
			{
				// Only cameras made here go into _screenCameras, so Refresh resizes these and not
				// the ones AddCamera makes later.
				_screenCameras.Add(CreateCamera(camera.getName()));
			}
		}
		Facades<GUIRenderFacade>.Register(this);
	}

	public static void StaticInitialise()
	{
	}

	public bool HasCamera(string name)
	{
		return _cameras.ContainsKey(name);
	}

	public Camera GetCamera(string name)
	{
		Camera camera;
		_cameras.TryGetValue(name, out camera);
		return camera;
	}

	public Neuron AddCamera(string name)
	{
		// An existing node and camera are reused, so calling AddCamera twice with one name makes
		// only one camera.
		Neuron node = _guiCameras.tryGetChild(name);
		if (node == null)
		{
			node = _guiCameras.addChild(name);
		}
		if (!HasCamera(name))
		{
			CreateCamera(name);
		}
		return node;
	}

	public void Refresh()
	{
		foreach (Camera camera in _screenCameras)
		{
			// Half the screen height as orthographic size gives one world unit per pixel; with a
			// height of 768 the camera spans 768 units vertically.
			camera.orthographicSize = ScreenHeight * 0.5f;
		}
	}

	public Material GetSharedGuiMaterial(string key, Texture texture, string shaderName, string gradientTextureName, bool distanceField)
	{
		Material material;
		// A cached material that Unity has destroyed compares equal to null and is rebuilt under
		// the same key; otherwise later calls with that key get the first material, whatever
		// texture or shader they pass.
		if (!_materials.TryGetValue(key, out material) || material == null)
		{
			material = new Material(Shader.Find(shaderName));
			material.name = key;
			material.mainTexture = texture;
			_materials[key] = material;
		}
		return material;
	}

	private float ScreenHeight
	{
		// Falls back to the device's Screen.height while no GUILayoutFacade exists.
		get { return Facades<GUILayoutFacade>.Instance == null ? Screen.height : Facades<GUILayoutFacade>.Instance.ScreenHeight; }
	}

	private Camera CreateCamera(string name)
	{
		GameObject cameraObject = new GameObject(name);
		UnityEngine.Object.DontDestroyOnLoad(cameraObject);
		Camera camera = cameraObject.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = ScreenHeight * 0.5f;
		camera.cullingMask = 1 << LayerMask.NameToLayer("GUI");
		camera.clearFlags = CameraClearFlags.Depth;
		// _cameras.Count is read before this camera is stored, so with a start depth of 10 the
		// first camera gets depth 10 and the second 11.
		camera.depth = _guiCameras.getNumber(START_DEPTH) + _cameras.Count;
		camera.nearClipPlane = 0f;
		camera.farClipPlane = 102f;
		camera.backgroundColor = Color.clear;
		// At z of -1, with near 0 and far 102, the camera sees world depths from -1 to 101.
		camera.transform.position = new Vector3(-0.5f, 0.5f, -1f);
		_cameras[name] = camera;
		return camera;
	}
}

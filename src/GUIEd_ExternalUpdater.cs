/*
 * Keeps one shared component that collects parameterless callbacks. Instance returns the cached
 * component, or one found in the scene, or one on a newly created GameObject. addOnGUIMethod
 * registers each delegate once, and Start and Clear empty the list.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]

public class GUIEd_ExternalUpdater : MonoBehaviour 
{
	public delegate void OnGUIMethod();
	private static GUIEd_ExternalUpdater _updaterInstance;
	
	private List<OnGUIMethod> onGUIMethods = new List<OnGUIMethod>();	
	public static GUIEd_ExternalUpdater Instance
	{	
		get
		{	
			if (_updaterInstance != null)
			{
				return _updaterInstance;
			}
			_updaterInstance = FindObjectOfType( typeof(GUIEd_ExternalUpdater) ) as GUIEd_ExternalUpdater;
			
			if ( _updaterInstance == null )
			{
                GameObject gob = new GameObject();
                gob.name = "GUIEd_ExternalUpdater";
                _updaterInstance = gob.AddComponent<GUIEd_ExternalUpdater>();
			}
			return _updaterInstance;
		}
	}
	
	public void addOnGUIMethod(OnGUIMethod newMethod)
	{
		// Delegate equality compares target and method, so the same method on the same object is
		// registered only once.
		if (!onGUIMethods.Contains(newMethod))
		{
			onGUIMethods.Add(newMethod);
		}
	}
	
	private void Start()
	{
		Clear();
	}
	
	public void Clear()//customization method
	{
		onGUIMethods.Clear();
	}
}

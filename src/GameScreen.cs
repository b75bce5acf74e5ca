/*
 * Game screen node that reacts to framework messages. On initialise it finds its parent dock and
 * the HUD dock. Activation loads the ice level and shows the HUD, deactivation returns to the main
 * level and hides it, and ticks call an empty Update.
 */
using UnityEngine;
using DeepThought;

public class GameScreen : Neuron {
    private GUIScreenDock _dock;
    private GUIScreenDock _hud;

	public GameScreen(Neuron parent, CreationParameters parameters) 
		: base(parent, parameters)
	{
	}

	public override void onMessage( Neuron messageItem, Neuron resultItem )
	{
		base.onMessage(messageItem, resultItem);
		
		string name = messageItem.getName();
		
		switch(name)
        {
            case INITIALISE_STRING:
                Initialise();
                break;
            case ACTIVATE_STRING:
                LoadLevel("Level_Ice");
                ActivateHUD();
                break;
            case DEACTIVATE_STRING:
                LoadLevel("Main");
                DeactivateHUD();
                break;
            case TICK_STRING:
                Update();
                break;
		}
	}

    void Initialise()
    {
        _dock = getParent() as GUIScreenDock;
        _hud = Facades<GUILayoutFacade>.Instance.GetDock("HUD");
        // If the dock is already active when this is initialised, the HUD is shown now as well.
        if (_dock.active)
        {
            ActivateHUD();
        }
    }

    void LoadLevel(string level)
    {
        // The level is loaded only when it differs from the current one, so activating again does
        // not restart it.
        if (Application.loadedLevelName != level)
        {
            Debug.Log("Loading Level " + level);
            Application.LoadLevel(level);
        }
    }

    void ActivateHUD()
    {
        Debug.Log("Activating HUD");
        // If no HUD dock was found, a warning is logged and the screen carries on without it.
        if(_hud == null)
        {
            Debug.LogWarning("HUD not found");
            return;
        }
        _hud.active = true;
    }

    void DeactivateHUD()
    {
        Debug.Log("Dectivating HUD");
        if (_hud == null)
        {
            Debug.LogWarning("HUD not found");
            return;
        }
        _hud.active = false;
    }

    void Update()
    {
    }
}

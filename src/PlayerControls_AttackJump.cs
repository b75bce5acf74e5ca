/*
 * Splits one touch area in two. A held touch on the right half sets jump, a touch on the left half
 * sets attack, and release clears both.
 */
using UnityEngine;

public class PlayerControls_AttackJump : PlayerControls
{
	private const float CONTROL_W = 0.5f;
	
	
	protected override void OnScreenActivated ()
	{
		base.OnScreenActivated ();
	}
	
	
	void OnHeld(GUIEd_Object controlArea)
	{
		if(controller == null) return;
        
        // Clearing first means sliding across the middle switches buttons, and a touch outside the
        // area leaves both off.
        ClearInputs();
        
        if(controlArea.button.touchInsideBounds)
        {
            // Touch x as a fraction of the area width. For example, x=300 in a 400-wide area gives
            // 0.75, which is over 0.5 and jumps; exactly 0.5 counts as attack.
            float normX = controlArea.button.currentInputPosition_Object.x / controlArea._object.screenBounds.width;
			if(normX > CONTROL_W)
			{
				controller.onscreen_Jump = true;
			}
			else
			{
				controller.onscreen_Attack = true;
			}
        }
	}
	
	
	void OnReleased()
	{
		if(controller == null) return;
        
		ClearInputs();
	}

    void ClearInputs()
    {
		controller.onscreen_Attack = false;
		controller.onscreen_Jump = false;
    }
}

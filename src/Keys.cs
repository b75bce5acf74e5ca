/*
 * Static input queries for movement, menus and cheats, each of which reads Unity's Input afresh
 * every time it is accessed.
 */
using UnityEngine;

public class Keys {
	// Key bindings.	
	public static bool left { get { return Input.GetAxisRaw("Horizontal") < 0; }}
	/// <summary>
	/// The raw axis has no smoothing, so any sign of input counts as a press.
	/// </summary>
	public static bool right { get { return Input.GetAxisRaw("Horizontal") > 0; }}
	public static bool attack { get { return Input.GetKey(KeyCode.Space); }}
	public static bool jump { get { return Input.GetButton("Jump"); }}
	
	/// <summary>
	/// GetKeyDown is true only on the frame a key goes down, unlike the held checks for movement
	/// and attack.
	/// </summary>
	public static bool select_left { get { return Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.A);	}}
	public static bool select_right { get { return Input.GetKeyDown(KeyCode.RightArrow)|| Input.GetKeyDown(KeyCode.D); }}
	public static bool select { get { return Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow)	; }}
	/// <summary>
	/// Pause accepts Escape, P or the Pause key.
	/// </summary>
	public static bool pause { get { return Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.P) || Input.GetKeyDown(KeyCode.Pause); }}
	

	// Cheatz.
	public static bool cheat { get { return (Input.GetKey(KeyCode.Alpha4) || Input.GetKey(KeyCode.Keypad4)) && (Input.GetKey(KeyCode.Alpha2) || Input.GetKey(KeyCode.Keypad2)); }}
	/// <summary>
	/// Each cheat needs 4 and 2 held, from either the top row or the keypad, while its letter is
	/// pressed on this frame.
	/// </summary>
	public static bool spawnBoss { get { return cheat && Input.GetKeyDown(KeyCode.B); }}
	public static bool becomeGolden { get { return cheat && Input.GetKeyDown(KeyCode.G); }}
	public static bool becomeSensei { get { return cheat && Input.GetKeyDown(KeyCode.S); }}
}

/*
 * Turns a GUIEd_Object into an editable single-line text field. Hovering swaps the label's corner
 * colours between the deselected and selected states. BeginEntry switches to the selected state
 * and enables input handling: Update reads mouse clicks and typed characters, and OnGUI reads
 * arrow and Delete key events. EndEntry copies the edited text into the deselected state and fires
 * onEnterText. The "Text" label and its "Carat" child are looked up again on every access.
 */
using UnityEngine;
using static GUIObject;

/// <summary>
/// Holds one visual state: a colour for each corner of the label, the text to show, and the name of
/// the carat animation to play when the state is applied.
/// </summary>
[System.Serializable]
public class TextFieldState
{
	public Color topLeft;
	public Color topRight;
	public Color bottomRight;
	public Color bottomLeft;
	
	public string text;
	public string caratAnimationName;
}

[RequireComponent(typeof( GUIEd_Object ))]

public class GUIEd_Textfield : MonoBehaviour 
{
	#region Embedded Classes
	
	/// <summary>
	/// Numeric accepts only digits, AlphaNumericCaps upper-cases each inserted character, and
	/// AlphaNumeric accepts any character.
	/// </summary>
	public enum TextfieldType
	{
        AlphaNumeric = 0,
        AlphaNumericCaps = 1,
        Numeric = 2,
	}
	#endregion
	
	#region Member Variables
	
	
	public TextfieldType		type 				= TextfieldType.AlphaNumeric;
	
	public TextFieldState		deselectedState 	= null;
	public TextFieldState 		selectedState 		= null;
	
	private	GUIEd_Object 		_object				= null;
	private bool				_enteringText		= false;
	/// <summary>
	/// Insertion index into Text: 0 is before the first character and Text.Length is after the
	/// last.
	/// </summary>
	private int					_caratPosition		= 0;
	
	public SignalSender			onEnterText			= null;
	/// <summary>
	/// Checked only before an insert, so Backspace and Delete still work when the text is at the
	/// limit.
	/// </summary>
	public int					maxTextLength 		= 128;
	
	/// <summary>
	/// Snapshots taken in Start so that Clear can restore both texts; Start therefore needs both
	/// states to be non-null.
	/// </summary>
	private string				_originalDeselectedText;
	private string				_originalSelectedText;
	#endregion
	#region Initialisation
	
	private void Start()
	{
		_object = GetComponent<GUIEd_Object>();
		
		_enteringText = false;
		
		// if we load this multiple times in one scene - we want to reset every time to its original
		_originalDeselectedText 	= deselectedState.text;
		_originalSelectedText 		= selectedState.text;
	}

	/// <summary>
	/// The Text setter leaves the label alone while not entering, so ApplyTextState is what shows
	/// the restored deselected text; _enteringText itself is not reset here.
	/// </summary>
	public void Clear()
	{
		deselectedState.text = _originalDeselectedText;
		Text = _originalSelectedText;
		_caratPosition = 0;
		ApplyState(deselectedState);	
		ApplyTextState(deselectedState);					
	}
	
	#endregion
	#region GUIObject Accessors
	
	private GUIObject guiObject
	{
		get { return _object._object; }
	}
	
	private GUIObject guiLabel
	{
		get { return _object._object.getChild("Text") as GUIObject; }
	}
	
	private GUIObject guiCarat
	{
		get { return guiLabel.getChild("Carat") as GUIObject; }
	}
	
	/// <summary>
	/// The selected state's text is the working buffer, and the label is updated live only during
	/// entry.
	/// </summary>
	public string Text
	{
		get { return selectedState.text; }
		set 
		{
			selectedState.text = value;
			if ( _enteringText)
			{
				guiLabel.guiText = value;
			}
		}
	}
	#endregion
	#region State Application
	
	private void ApplyState(TextFieldState state)
	{	
		guiLabel.vertexColours.topLeft 		= state.topLeft;
		guiLabel.vertexColours.topRight 	= state.topRight;
		guiLabel.vertexColours.bottomLeft 	= state.bottomLeft;
		guiLabel.vertexColours.bottomRight 	= state.bottomRight;
	}
	
	private void ApplyTextState(TextFieldState state)
	{
		guiLabel.guiText = state.text;
		
		// The animation plays only when the carat object has an Animation component, and
		// caratAnimationName must name a clip in it.
		if ( guiCarat.monoObject.animation)
		{
			guiCarat.monoObject.guiAnimation = guiCarat.monoObject.animation[state.caratAnimationName].clip;
			guiCarat.monoObject.OnPlayAnimation(state.caratAnimationName, 1f);
		}
	}
	#endregion
	#region Text Field Handling
	
	/// <summary>
	/// Hover colours are skipped during entry so that an active field keeps its selected colours.
	/// </summary>
	public void OnOver()
	{
		if (!_enteringText)
			ApplyState(selectedState);
	}
	
	public void OnLeave()
	{
		if (!_enteringText)
			ApplyState(deselectedState);
	}
	
	/// <summary>
	/// _caratPosition is not reset, so the caret keeps its last index when entry restarts.
	/// </summary>
	public void BeginEntry()
	{
		if (_enteringText)
		{
			return;
		}
		
		
		ApplyState(selectedState);
		ApplyTextState(selectedState);
		_enteringText = true;
	}
	
	private void EndEntry()
	{
		if (!_enteringText)
		{
			return;
		}

		// Commits the edit before the deselected state is displayed, so the label shows the new
		// text after entry ends.
		deselectedState.text = selectedState.text;
		
		ApplyState(deselectedState);
		ApplyTextState(deselectedState);
		_enteringText = false;
		
		onEnterText.SendSignals(this);
	}
	
	internal enum ClickEvent
	{
		None,
		ClickInside,
		ClickOutside
	}
	
	
	private void Update()
	{
		// if we arent editing, don't check input
		if ( !_enteringText || !guiLabel.visible)
		{
			return;
		}
		
		// Clicks are checked before keys, so a click outside ends entry before this frame's
		// characters are handled.
		switch( CheckMouse() )
		{
			case ClickEvent.ClickOutside:
			{
				EndEntry();
				break;
			}
			case ClickEvent.ClickInside:
			{
				MoveCaratByMousePosition();
				break;
			}
			default:
				break;
		}
		
		// process any characters we have
		if ( Input.anyKey )
		{
			//process each input character in a loop incase we have hit more then one key in a frame
			string inputString = Input.inputString;
			for (int i=0;i<inputString.Length;i++)
			{
				char c = inputString[i];
				
				// Enter ends entry and returns, so any characters after it in this frame's input
				// are dropped.
				if (c == "\n"[0] || c == "\r"[0])
				{
					EndEntry();
					return;
				}
				
				else if (c == "\b"[0])
				{
					// remove the character before the carat
					if ( Text.Length > 0 && _caratPosition > 0 )
					{
					// Example: Text "abcd" with caret 2 becomes "a" + "cd" = "acd", and the caret
					// moves to 1.
					Text = Text.Substring(0, _caratPosition - 1) +
						Text.Substring(_caratPosition, Text.Length - _caratPosition);
						
					--_caratPosition;
					}
				}
				
				else if (Text.Length < maxTextLength && IsLegalCharacter(c))
				{
					// Example: Text "acd" with caret 1 and key 'b' gives "a" + "b" + "cd" =
					// "abcd", and the caret moves to 2; with AlphaNumericCaps the inserted
					// character is "B".
					Text = Text.Substring(0, _caratPosition) + 
						TransformCharacter(c) + 
						Text.Substring(_caratPosition, Text.Length - _caratPosition);
					
					// because we're inserting, we need to increment the caratPos
					++ _caratPosition;
				}
			}
			// The caret is repositioned once, after all of this frame's characters have been
			// applied.
			MoveCarat(_caratPosition);
		}
	}

	private void OnGUI()
	{
		// if we arent editing, don't check input
		if ( !_enteringText || !guiLabel.visible)
		{
			return;
		}
		
		// Arrow keys and Delete are read from KeyDown events here rather than from
		// Input.inputString.
		if (Event.current.type == EventType.KeyDown)
		{
			if ( Event.current.keyCode == KeyCode.LeftArrow)
			{
				if ( _caratPosition > 0 )
				{
					--_caratPosition;
					MoveCarat( _caratPosition );
				}
			}
			else if ( Event.current.keyCode == KeyCode.RightArrow)
			{
				if ( _caratPosition < Text.Length )
				{
					++_caratPosition;
					MoveCarat( _caratPosition );
				}
			}
			else if (Event.current.keyCode == KeyCode.Delete)
			{
				// wont delete unless we're inside the string
				if (_caratPosition < Text.Length )
				{
					// Example: "abcd" with caret 1 becomes "a" + "cd" = "acd". The caret index
					// stays the same, so it now sits before the next character.
					Text = Text.Substring(0, _caratPosition) + Text.Substring(_caratPosition + 1, Text.Length - _caratPosition - 1);
				}
			}
		}
	}
	
	
	#endregion
	#region Input Checks
	
	/// <summary>
	/// Puts the caret before the first character whose x position lies to the right of the pointer,
	/// or at the end if none does.
	/// </summary>
	private void MoveCaratByMousePosition()
	{
		GUIObject label = guiLabel;
		
		/* Calculate the input position relative to the
		 * label's screen bounds.
		 */
		Rect r = label.screenBounds;
		Vector2 zero = new Vector2(r.x, r.y); // the offset from the screen
		Vector2 inputPos = (Vector2)Input.mousePosition - zero; // input position relative to the object
		
		int guiObjectCharacterPos = Text.Length;
		
		for (int i=0; i<Text.Length; ++i)
		{
			Vector2 v = label.GetCharacterPosition(i);
			
			if (v.x > inputPos.x)
			{								
				guiObjectCharacterPos = i;	
				break;
			}
		}
		
		_caratPosition = guiObjectCharacterPos;
		MoveCarat(_caratPosition);
	}
	
	/// <summary>
	/// Empty text places the caret by alignment. Otherwise the caret goes to the x position of the
	/// character at the index. At or past the end, that character's width is added so the caret
	/// sits after the text.
	/// </summary>
	public void MoveCarat(int position)
	{
		GUIObject carat = guiCarat;
		GUIObject label = guiLabel;
		
		if ( Text.Length == 0)
		{
			// just move in the same direction as the text alignment
			switch( label.textData.alignment )
			{
				case GUIObjectTextData.Alignment.LEFT :
				default:
				{
					carat.bounds.xoffset = 0.0f;
					break;
				}
				case GUIObjectTextData.Alignment.RIGHT :
				{
					carat.bounds.xoffset = label.bounds.width;
					break;
				}
				case GUIObjectTextData.Alignment.CENTRE :
				{
					carat.bounds.xoffset = label.bounds.width / 2.0f;
					break;
				}
			}
			
			return;
		}
		
		Vector2 textOffset = label.GetCharacterPosition(position);
		
		if ( position >= Text.Length )
		{
			textOffset.x += label.GetCharacterWidth(position);
		}
		
		carat.bounds.xoffset = textOffset.x;
	}
	
	
	private bool IsLegalCharacter( char c )
	{
		switch( type )
		{
			case TextfieldType.AlphaNumeric:
			case TextfieldType.AlphaNumericCaps:
			default:
			{
				return true;
			}
			case TextfieldType.Numeric:
			{
				// The pattern is tested against a single character, so only the digits 0 to 9
				// pass.
				return System.Text.RegularExpressions.Regex.IsMatch(c.ToString(), @"[0-9]");
			}
		}
	}
	
	private string TransformCharacter( char c )
	{
		switch( type )
		{
			case TextfieldType.AlphaNumeric:
			case TextfieldType.Numeric:
			default:
			{
				return c.ToString();
			}
			case TextfieldType.AlphaNumericCaps:
			{
				return c.ToString().ToUpper();
			}
		}
	}
	
	/// <summary>
	/// Reports ClickInside on every frame the left button is held over the whole object, so
	/// dragging moves the caret. The y coordinate is flipped to top-left origin before testing
	/// screenBounds.
	/// </summary>
	private ClickEvent CheckMouse()
	{
		if (Input.GetMouseButton(0))
        {
            Vector2 mp = Input.mousePosition;
            mp.y = Screen.height - mp.y;
			
            if (guiObject.screenBounds.Contains(mp))
            {
                return ClickEvent.ClickInside;
            }
            
			return ClickEvent.ClickOutside;
        }
		
		return ClickEvent.None;
	}
	#endregion
}

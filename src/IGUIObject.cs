/*
 * Contract for a GUI element in a layout tree. uiGroup returns the parent as another IGUIObject,
 * so implementers can walk up the hierarchy. Each element pairs a GUIRect bounds with anchoring
 * rules from IGUIAnchor, and also exposes a screen-space Rect and a depth. GetNormalizedScreenRect
 * takes a ScreenSpace value to pick which corner the origin sits at. active and interactive are
 * independently settable flags.
 */
using UnityEngine;

/// <summary>
/// A MonoBehaviour implementing this gets the gameObject member from Component without writing it,
/// since the property names and types match.
/// </summary>
public interface IGUIObject
{

    //___________________________________________________________________________________________________
    //
    #region PUBLIC MEMBERS
    //
    //___________________________________________________________________________________________________

    //___________________________________________________________________________________________________

    /// <summary>
    /// Gets the parent object.
    /// </summary>
    IGUIObject uiGroup { get; }

    //___________________________________________________________________________________________________

    /// <summary>
    /// Gets the anchor.
    /// </summary>
    IGUIAnchor anchor { get; }

    //___________________________________________________________________________________________________

    /// <summary>
    /// Gets the bounding rectangle
    /// </summary>
    GUIRect bounds { get; }

    //___________________________________________________________________________________________________

    /// <summary>
    /// Gets the screen bounding rectangle
    /// </summary>
    Rect screenBounds { get; }

    //___________________________________________________________________________________________________

    /// <summary>
    /// Gets depth of the object.
    /// </summary>
    float depth { get; }

    //___________________________________________________________________________________________________

    Rect GetNormalizedScreenRect(ScreenSpace screenSpace);

    //___________________________________________________________________________________________________

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="IGUIObject"/> is active.
    /// </summary>
    bool active { get; set; }

    //___________________________________________________________________________________________________

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="IGUIObject"/> is interactive.
    /// </summary>
    bool interactive { get; set; }

    //___________________________________________________________________________________________________

    GameObject gameObject { get; }

    //___________________________________________________________________________________________________
    //
    #endregion

}//end IGUIObject interface

using UnityEngine;

/// <summary>
/// Anchor interface.
/// </summary>
public interface IGUIAnchor
{
    //___________________________________________________________________________________________________
    //
    #region PUBLIC MEMBERS
    //
    //___________________________________________________________________________________________________ 

    /// <summary>
    /// Tell object to anchor it's left edge to a parent element.
    /// </summary>
    bool left { get; set; }

    //___________________________________________________________________________________________________

    /// <summary>
    /// Tell object to anchor it's top edge to a parent element.
    /// </summary>
    bool top { get; set; }

    //___________________________________________________________________________________________________

    /// <summary>
    /// Tell object to anchor it's bottom edge to a parent element.
    /// </summary>
    bool bottom { get; set; }

    //___________________________________________________________________________________________________

    /// <summary>
    /// Tell object to anchor it's right edge to a parent element.
    /// </summary>
    bool right { get; set; }

    //___________________________________________________________________________________________________

    bool horizontal { get; set; }

    //___________________________________________________________________________________________________

    bool vertical { get; set; }

    //___________________________________________________________________________________________________

    /// <summary>
    /// Sets the scaling lock ratio of the widget.
    /// </summary>
    float lockratio { get; set; }

    //___________________________________________________________________________________________________

    /// <summary>
    /// Locks by width or height.
    /// </summary>
    GUIAnchor.LockAspect lockaspect { get; set; }

    //___________________________________________________________________________________________________

    /// <summary>
    /// Anchoring way relative to the screen width
    /// </summary>
    AnchorMode anchorModeH { get; set; }

    //___________________________________________________________________________________________________

    /// <summary>
    /// Anchoring way relative to the screen height
    /// </summary>
    AnchorMode anchorModeV { get; set; }

    //___________________________________________________________________________________________________
    //
    #endregion

}//end IGUIAnchor interface

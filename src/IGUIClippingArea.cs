using UnityEngine;

/// <summary>
/// Clipping area interface.
/// </summary>
public interface IGUIClippingArea
{
    //___________________________________________________________________________________________________
    //
    #region PUBLIC MEMBERS
    //
    //___________________________________________________________________________________________________

    /// <summary>
    /// Gets the input position offset.
    /// </summary>
    Vector2 inputPositionOffset { get; }

    //___________________________________________________________________________________________________

    /// <summary>
    /// Gets a value indicating whether this <see cref="IGUIClippingArea"/> cursor is inside area.
    /// </summary>
    bool cursorIsInsideArea { get; }

    //___________________________________________________________________________________________________
    //
    #endregion

}//end IGUIClippingArea interface

/*
 * Anchoring modes, chosen separately for horizontal and vertical by IGUIAnchor.
 */
using UnityEngine;

public enum AnchorMode
{
    Center = 0,
    Stretch,
    Dock,
}

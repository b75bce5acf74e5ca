/*
 * Origin choices passed to GetNormalizedScreenRect; TLOrigin is 0 and BLOrigin is 1.
 */
using UnityEngine;

/// <summary>
/// Screen space.
/// </summary>
public enum ScreenSpace
{
    TLOrigin = 0,
    BLOrigin = 1,
}

/*
 * Account type enum with a single member at value 0.
 */
using UnityEngine;

/// <summary>
/// X pal user account type.
/// </summary>
public enum EUserAccountType
{
    LEGOID = 0,
}

/*
 * Seven statistics rules with explicit values 0 to 6, which keep their numbers if members move.
 * The default value 0 is OVERRIDE_ALWAYS, not NO_RULE.
 */
using UnityEngine;

/// <summary>
/// X pal statistics rules.
/// </summary>
public enum EStatisticsRule
{
    //_____________________________________________________________________________________________
    //
    #region PUBLIC ENUM OPTIONS
    //
    //_____________________________________________________________________________________________

    OVERRIDE_ALWAYS = 0,
    INCREMENT = 1,
    KEEP_HIGHEST = 2,
    KEEP_LOWEST = 3,
    MULTIPLY = 4,
    KEEP_IF_DIRTY = 5,

    NO_RULE = 6,

    //_____________________________________________________________________________________________
    //
    #endregion
}

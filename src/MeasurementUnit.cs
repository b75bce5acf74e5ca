/*
 * Selects whether a GUI measurement is in pixels or a percentage. The explicit values 0 and 1 stay
 * fixed if the members are reordered.
 */
using UnityEngine;

public enum MeasurementUnit
{
    //_____________________________________________________________________________________________
    //
    #region PUBLIC ENUM OPTIONS
    //
    //_____________________________________________________________________________________________ 

    Pixels = 0,

    /// <summary>
    /// Percentage.
    /// </summary>
    Percent = 1,

    //_____________________________________________________________________________________________
    //
    #endregion
}

/*
 * Two ways to centre an object: by its bounding box or by its model pivot. BOUNDING_BOX is the
 * default, value 0.
 */
using UnityEngine;

public enum eCenteringMethod
{
    //_____________________________________________________________________________________________
    //
    #region PUBLIC ENUM OPTIONS
    //
    //_____________________________________________________________________________________________ 

    BOUNDING_BOX,
    MODEL_PIVOT,

    //_____________________________________________________________________________________________
    //
    #endregion
}

/*
 * Holds two float markers named for knockback kinds. They are static fields, not constants, so any
 * code can reassign them at run time.
 */
using UnityEngine;

public class ProjectileKnockbackType
{
    //_____________________________________________________________________________________________
    //
    #region PUBLIC MEMBERS
    //
    //_____________________________________________________________________________________________

    public static float RANDOM_DIRECTION = 999.0f;
    public static float ZERO_GRAVITY = 9999.0f;

    //_____________________________________________________________________________________________
    //
    #endregion
}

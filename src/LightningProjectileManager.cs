/*
 * Hands out pooled lightning projectiles in fixed round-robin order through the static Instance
 * reference. The 24 slots of the public array are filled from outside the class. Each call returns
 * whatever the current slot holds, in whatever state it is, and advances the index, wrapping back
 * to zero after the last slot.
 */
using UnityEngine;

public class LightningProjectileManager : MonoBehaviour
{
    //_____________________________________________________________________________________________
    //
    #region CONSTS
    //
    //_____________________________________________________________________________________________

    private const int LIGHTNING_POOLSIZE = 24;

    //_____________________________________________________________________________________________
    //
    #endregion
    #region PUBLIC MEMBERS
    //
    //_____________________________________________________________________________________________

    public static LightningProjectileManager Instance;

    // Pool projectiles to save allocation and gc.
    public LightningProjectile[] lightning = new LightningProjectile[LIGHTNING_POOLSIZE];

    //_____________________________________________________________________________________________
    //
    #endregion
    #region PRIVATE MEMBERS
    //
    //_____________________________________________________________________________________________

    // indexes to recycle projectiles
    private int lightningIndex;

    //_____________________________________________________________________________________________
    //
    #endregion
    #region MONO BEHAVIOUR METHODS
    //
    //_____________________________________________________________________________________________

    void Start()
    {
        // Instance is set only here, so callers that run before this Start see null, and a second
        // manager would replace it.
        Instance = this;
    }

    //_____________________________________________________________________________________________
    //
    #endregion
    #region PUBLIC METHODS
    //
    //_____________________________________________________________________________________________

    //_____________________________________________________________________________________________

    public LightningProjectile GetNextProjectile()
    {
        // Example: with the index at 23, slot 23 is returned and the index wraps to 0. The 25th
        // call therefore returns the same projectile as the first, which may still be in flight.
        // An unfilled slot returns null.
        LightningProjectile tmpProj = lightning[lightningIndex];
        lightningIndex++;
        lightningIndex %= LIGHTNING_POOLSIZE;
        return tmpProj;
    }   


    //_____________________________________________________________________________________________
    //
    #endregion
    #region END OF CLASS
    //
    //_____________________________________________________________________________________________
    #endregion

}

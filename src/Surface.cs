/*
 * Plays surface-specific character sounds. FootStep, Land and Roll each look up the clip names for
 * this surface's type, pick one at random and pass it to the audio facade at a fixed volume.
 * Nothing plays when no facade instance exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class Surface : MonoBehaviour
{
    //_____________________________________________________________________________________________
    //
    #region PRIVATE MEMBERS
    //
    //_____________________________________________________________________________________________

    private const float FOOTSTEP_VOL = 0.5f;
    /// <summary>
    /// Footsteps play at 0.5, landings at full volume and rolls at 0.2.
    /// </summary>
    private const float LAND_VOL = 1f;
    private const float ROLL_VOL = 0.2f;

    /// <summary>
    /// Every ESurfaceType value needs an entry in this table and the other two, or the lookup for a
    /// surface of that type throws.
    /// </summary>
    private Dictionary<ESurfaceType, string[]> footsteps = new Dictionary<ESurfaceType, string[]>()
    {
        {ESurfaceType.CONCRETE, new string[]{
                                                "pl_fs_concrete_01",
                                                "pl_fs_concrete_02",
                                                "pl_fs_concrete_03",
                                                "pl_fs_concrete_04",
        }},
        {ESurfaceType.METAL, new string[]{
                                                "pl_fs_metal_01",
                                                "pl_fs_metal_02",
                                                "pl_fs_metal_03",
                                                "pl_fs_metal_04",
        }},
    };

    private Dictionary<ESurfaceType, string[]> lands = new Dictionary<ESurfaceType, string[]>()
    {
        {ESurfaceType.CONCRETE, new string[]{
                                                "pl_land_concrete",
        }},
        {ESurfaceType.METAL, new string[]{
                                                "pl_land_metal",
        }}
    };

    private Dictionary<ESurfaceType, string[]> rolls = new Dictionary<ESurfaceType, string[]>()
    {
        {ESurfaceType.CONCRETE, new string[]{
                                                "pl_roll_concrete",
        }},
        {ESurfaceType.METAL, new string[]{
                                                "pl_roll_metal",
        }}
    };

    /// <summary>
    /// Set per surface object; it selects the entry used from each table.
    /// </summary>
    public ESurfaceType type;

    //_____________________________________________________________________________________________
    //
    #endregion
    #region PUBLIC METHODS
    //
    //_____________________________________________________________________________________________

    //_____________________________________________________________________________________________

    public void FootStep()
    {
        if (Facades<AudioFacade>.Instance == null) return;

        // Integer Random.Range excludes its upper bound, so with four footstep names it returns 0
        // to 3.
        Facades<AudioFacade>.Instance.PlaySound(footsteps[type][UnityEngine.Random.Range(0, footsteps[type].Length)], FOOTSTEP_VOL);
    }

    //_____________________________________________________________________________________________

    public void Land()
    {
        if (Facades<AudioFacade>.Instance == null) return;

        // With one name per surface, the index is always 0.
        Facades<AudioFacade>.Instance.PlaySound(lands[type][UnityEngine.Random.Range(0, lands[type].Length)], LAND_VOL);
    }

    //_____________________________________________________________________________________________

    public void Roll()
    {
        if (Facades<AudioFacade>.Instance == null) return;

        Facades<AudioFacade>.Instance.PlaySound(rolls[type][UnityEngine.Random.Range(0, rolls[type].Length)], ROLL_VOL);
    }

    //_____________________________________________________________________________________________
    //
    #endregion
}

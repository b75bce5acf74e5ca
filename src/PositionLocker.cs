/*
 * Pins an object to the local position it had in Awake, writing it back every frame so that
 * movement made since the last Update is undone. Because the stored value is local, the object
 * still follows its parent.
 */
using UnityEngine;

public class PositionLocker : MonoBehaviour
{
    //_____________________________________________________________________________________________
    //
    #region PRIVATE MEMBERS
    //
    //_____________________________________________________________________________________________

    private Vector3 initPos;

    //_____________________________________________________________________________________________
    //
    #endregion
    #region MONO BEHAVIOUR METHODS
    //
    //_____________________________________________________________________________________________

    void Awake()
    {
        initPos = transform.localPosition;
    }

    //_____________________________________________________________________________________________

    void Update()
    {
        transform.localPosition = initPos;
    }

    //_____________________________________________________________________________________________
    //
    #endregion
    #region END OF CLASS
    //
    //_____________________________________________________________________________________________
    #endregion
}

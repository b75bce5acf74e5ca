/*
 * Contract for a web request object. The caller sets Url and then calls startRequest with an
 * encryption type string. The outcome is read back from ResponseText or ErrorText, and Progress
 * can be polled while the request runs. The result properties are settable, so implementers or
 * callers can also write them.
 */
using UnityEngine;
using System;

/// <summary>
/// Progress has only a getter, so callers cannot change it.
/// </summary>
public interface IUrlRequest
{
    //___________________________________________________________________________________________________
    //
    #region PUBLIC MEMBERS
    //
    //___________________________________________________________________________________________________ 

    string Url { get; set; }

    //___________________________________________________________________________________________________

    string ResponseText { get; set; }

    //___________________________________________________________________________________________________

    string ErrorText { get; set; }

    //___________________________________________________________________________________________________

    float Progress { get; }

    //___________________________________________________________________________________________________
    //
    #endregion
    #region PUBLIC METHODS
    //
    //___________________________________________________________________________________________________ 

    //__________________________________________________________________________________________

    /// <summary>
    /// Starts the request.
    /// </summary>
    /// <param name="encryptionType">Encryption type.</param>
    void startRequest(string encryptionType);

    //___________________________________________________________________________________________________
    //
    #endregion

}//end IUrlRequest interface

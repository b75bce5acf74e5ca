using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// FriendsEvent.
/// </summary>
public delegate void FriendsEvent(FriendsEventData eData);

//_______________________________________________________________________________________________

/// <summary>
/// Interface for event data.
/// </summary>
public interface IEventData 
{
    //_____________________________________________________________________________________________
    //
    #region PUBLIC MEMBERS
    //
    //_____________________________________________________________________________________________ 

    /// <summary>
    /// The error text.
    /// </summary>
    string ErrorText {get; set;}

    /// <summary>
    /// The response text.
    /// </summary>
    string ResponseText { get; set; }

    /// <summary>
    /// Dictionary of data.
    /// </summary>
    Dictionary<string, string> Data { get; set; }

    //_____________________________________________________________________________________________
    //
    #endregion
    #region PUBLIC METHODS
    //
    //_____________________________________________________________________________________________ 

    /// <summary>
    /// Sets a key-value pair in the dictionary
    /// </summary>
    /// <param name="key"></param>
    /// <param name="obj"></param>
    void setVal(string key, string obj);

    //_____________________________________________________________________________________________

    /// <summary>
    /// Gets the value of the specified key from the dictionary.
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    string getVal(string key);

    //_____________________________________________________________________________________________

    /// <summary>
    /// Gets the value of the specification key as an integer.
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    int getValAsInt(string key);

    //_____________________________________________________________________________________________
    //
    #endregion

}//end IEventData interface

/// <summary>
/// Three sign-in states: signed in, not signed in and pending. SIGNED_IN is 0, so a
/// default-initialised field reads as signed in.
/// </summary>
public enum ESignedIn
{
    //_____________________________________________________________________________________________
    //
    #region PUBLIC ENUM OPTIONS
    //
    //_____________________________________________________________________________________________

    //_________________________________________________________________________________________

    SIGNED_IN,
    NOT_SIGNED_IN,
    PENDING

    //_____________________________________________________________________________________________
    //
    #endregion
}

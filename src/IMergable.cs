using DeepThought;

/// <summary>
/// Interface for objects that can be merged.
/// </summary>
public interface IMergable
{
    //_____________________________________________________________________________________________
    //
    #region PUBLIC MEMBERS
    //
    //_____________________________________________________________________________________________ 

    /// <summary>
    /// Merges the specified node into this object.
    /// </summary>
    /// <param name="node">Node.</param>
    void Merge(Neuron node);

    //_____________________________________________________________________________________________
    //
    #endregion

}//end IMergable interface

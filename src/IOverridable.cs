using DeepThought;

/// <summary>
/// Overridable interface.
/// </summary>
public interface IOverridable
{
    //_____________________________________________________________________________________________
    //
    #region PUBLIC MEMBERS
    //
    //_____________________________________________________________________________________________ 

    /// <summary>
    /// Overrides this object using the specified node.
    /// </summary>
    /// <param name="node">Node.</param>
    void Override(Neuron node);

    //_____________________________________________________________________________________________
    //
    #endregion

}//end IOverridable interface

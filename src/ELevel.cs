/// <summary>
/// Chooses between the classic and the new level set; CLASSIC is 0.
/// </summary>
public enum ELevel
{
    CLASSIC,
    NEW
}

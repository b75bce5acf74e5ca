/// <summary>
/// The argument of the FriendsEvent delegate; no caller reads anything from it.
/// </summary>
public class FriendsEventData
{
}

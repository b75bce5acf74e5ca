/// <summary>
/// Holds one global switch, DO_DEBUG, which starts out false.
/// </summary>
public static class ApplicationSettings
{
	public static bool DO_DEBUG;
}

/// <summary>
/// Holds at most one registered instance per type T in one collection shared by every T, keyed by
/// type; Register replaces an earlier instance of the same type, and Instance returns null until
/// something is registered.
/// </summary>
public class Facades<T> where T : class
{
    static DTKeyedByTypeCollection<object> facades = new DTKeyedByTypeCollection<object>();

    public static void Register(T instance)
    {
        int index = facades.GetIndexForKey<T>();
        if (index < 0)
            facades.Add(instance);
        else
            facades[index] = instance;
    }

    public static T Instance
    {
        get
        {        
            if (facades.GetIndexForKey<T>() >= 0)
                return facades.Find<T>();
            else
                return null;
        }
    }
}

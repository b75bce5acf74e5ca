using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

/// <summary>
/// <b>TItem will be arbitrary*</b>.  <br>
/// *Can use System.Type as a TItem, as Upcasting a System.Type to a System.Type will not fail. 
/// For example a class Animal<> would be castable as a System.Type;  TItem System.Type should be treated exactly same 
/// as any other TItem.  Thus when using the FindAll<> method, it should return all T's implementing from Item that are castable as a Type.
///</summary>
public class DTKeyedByTypeCollection<TItem> : KeyedCollection<System.Type, TItem>
{
    public DTKeyedByTypeCollection() {}
    public DTKeyedByTypeCollection(IEnumerable<TItem> items) 
    {
        foreach(TItem item in items) 
        { 
            this.Add(item); 
        } 
    }


    public int GetIndexForKey<T>()
    {
        int Index = 0;
        foreach (TItem curr in this)
        {
            if (curr is T) { return Index; }            // Yes found
            Index++;
        }
        return -1;
    }
	
	
    protected override Type GetKeyForItem(TItem item)
    {
        return item.GetType();
    }
    /// <summary>
    /// Returns the first item which is castable as T
    /// </summary>
    public T Find<T>()
    {
        foreach (TItem curr in this)
        {
            if (curr is T) { return (T)(Object)curr; }          // Cheap cast fail -- come on, this castable object already plainly is a T
        }
        return default(T);          // Not found
    }


    /// <summary>
    /// Finds all objects which are T's. 
    /// </summary>
    /// <typeparam name="T">Specifies the arbitrary T to castable-test against a num heap of TItems</typeparam>
    /// <returns>Returns all the T's it finds in the kind-of-heap</returns>
    public Collection<T> FindAll<T>()
    {
        Collection<T> Found = new Collection<T>();

        foreach (TItem curr in this)
        {
            if (curr is T) { Found.Add((T)(Object)curr); }          // Cheap cast via object
        }

        return Found;
    }


    protected override void InsertItem(int index, TItem item)
    { 
		base.InsertItem(index, item);  
	}
	
	
    protected override  void SetItem(int index, TItem item)
    { 
		base.SetItem(index, item);  
	}


    /// <summary>
    /// Preserves the order of removed attributes
    /// </summary>
    public T Remove<T>()
    {
        foreach (TItem item in this)
        {
            if (item is T)
            {
                this.Remove(item);
                return (T)(Object)item;
            }
        }

        return default(T);
    }


    public Collection<T> RemoveAll<T>()
    {
        Collection<T> Found = FindAll<T>();
        foreach (T item in Found) { this.Remove((TItem)(Object)item); }
        return Found;
    }
}

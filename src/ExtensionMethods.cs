/*
 * Adds helpers for untyped Hashtable trees: fetching nested tables, copying a table, adding a key,
 * listing sorted keys, and re-keying child tables by one of their fields.
 */
using UnityEngine;
using System.Collections;

public static class ExtensionMethods
{
    public static Hashtable GetHashtable(this Hashtable hashtable, object key)
    {
        // A missing key or null table returns null; the cast throws InvalidCastException if the
        // stored value is not a Hashtable.
        if (hashtable != null && hashtable.Contains(key))
        {
            return (Hashtable)hashtable[key];
        }

        return null;
    }

    public static Hashtable CopyHashtable(this Hashtable hashtable)
    {
        if (hashtable == null) return null;
        Hashtable tempHashtable = new Hashtable();
        foreach (var entryKey in hashtable.Keys)
        {
            // Only ArrayList values get a new list, so adding or removing items in the copy leaves
            // the source list alone. Other values, including nested Hashtables, stay shared
            // between both tables; a null value is copied as null.
            if (hashtable[entryKey] != null && hashtable[entryKey].GetType() == typeof(ArrayList))
            {
                ArrayList tempArrayList = new ArrayList((ArrayList)hashtable[entryKey]);
                tempHashtable.Add(entryKey, tempArrayList);
            }
            else
            {
                tempHashtable.Add(entryKey, hashtable[entryKey]);
            }
        }

        return tempHashtable;
    }

    public static void InsertFirst(this Hashtable hashtable, object value)
    {
        // Hashtable.Add throws ArgumentException if the key "0" is already present.
        hashtable.Add("0", value);
    }

    public static System.Collections.Generic.List<object> GetSortKeys(this Hashtable hashtable)
    {
        System.Collections.Generic.List<object> keys = new System.Collections.Generic.List<object>();
        foreach (var entryKey in hashtable.Keys)
        {
            keys.Add(entryKey);
        }

        // Uses the default comparer, so string keys sort as text ("10" comes before "2"), and keys
        // of mixed types make Sort throw.
        keys.Sort();
        return keys;
    }

    public static Hashtable SortHashTable(this Hashtable hashtable, string key)
    {
        Hashtable tempHashtable = new Hashtable();

        foreach (var entryKey in hashtable.Keys)
        {
            // Each outer value is read as a Hashtable, so every entry has to be a nested table.
            foreach (string key1 in hashtable.GetHashtable(entryKey).Keys)
            {
                if (key == key1)
                {
                    // Re-keys by the field's value, for example {a:{order:2}, b:{order:1}} becomes
                    // {2:{...}, 1:{...}}; entries without the field are dropped, and of two
                    // entries with the same value only the one seen later is kept.
                    tempHashtable[hashtable.GetHashtable(entryKey)[key]] = hashtable.GetHashtable(entryKey);
                }
            }
        }

        return tempHashtable;
    }
}

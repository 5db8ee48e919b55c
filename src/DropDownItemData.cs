/*
 * A tree node holding a name and a value, with a list of child nodes. Print logs this node and
 * then each child recursively, in depth-first pre-order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;


public class DropDownItemData
{
    public string name, value;
    public List<DropDownItemData> childrens = new List<DropDownItemData>();

    public DropDownItemData(string name, string value)
    {
        this.name = name;
        this.value = value;
    }

    public void Print()
    {
        Debug.Log(name + "  " + value);
        for (int i = 0; i < childrens.Count; i++)
        {
            childrens[i].Print();
        }
    }
}

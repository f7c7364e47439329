/*
 * Holds the fields every item type shares, with the price starting at 20 until it is set
 * otherwise.
 */
using UnityEngine;

public class ItemBase  {
	public string _iconName;
	public string _descname;
    public int _price = 20;
    public bool _isnew;
    public bool _locked;
}

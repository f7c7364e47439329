/*
 * An ItemBase holding a count, its icon name set to "bread" on construction.
 */
using UnityEngine;

public class Bread : ItemBase{

	public int _count;

	public Bread(){
		_iconName = "bread";
	}
}

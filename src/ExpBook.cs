/*
 * Inventory item for experience books, with a stack count and a fixed icon name.
 */
using UnityEngine;

public class ExpBook : ItemBase{

	public int _count;
	
	public ExpBook(){
		_iconName = "exp_book";
	}
}

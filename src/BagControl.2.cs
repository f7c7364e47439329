using UnityEngine;

public class Bread : ItemBase{

	public int _count;

	public Bread(){
		_iconName = "bread";
	}
}

public class ExpBook : ItemBase{

	public int _count;
	
	public ExpBook(){
		_iconName = "exp_book";
	}
}

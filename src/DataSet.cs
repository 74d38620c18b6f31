/*
 * Plain data records: Weapon extends Item with two float fields, the ExcelSerializer attributes
 * attach the Chinese labels and note to fields, and DataSet holds both record types as lists,
 * arrays and keyed dictionaries.
 */
using Dravetix.ExcelSerializer;
using System.Collections.Generic;

public class Item {
	public int id;
	[DisplayName("名字")]
	public string name;
}
public class Weapon : Item {
	/// <summary>
	/// 攻击力？
	/// </summary>
	[DisplayName("攻击力")]
	[Comment("用于角色普通攻击")]
	public float attack;
	[DisplayName("防御力")]
	public float defence;
}
public class DataSet {
	public List<Item> items;
	public List<Weapon> weapons;
	public Item[] itemArrays;
	public Weapon[] weaponArrays;
	public Dictionary<string, Item> itemDictionary;
	public Dictionary<int, Weapon> weaponDictionary;
}

/*
 * Settings read through read-only interfaces, with settable classes so that the host can fill them
 * in with object initializers. The dungeon code reads only the interfaces.
 */
using System.Collections.Generic;

namespace EpicQuest.Messages
{
	public interface IGameConfig
	{
		IEnumerable<IItemConfig> Iitems { get; }
		IEnumerable<IMonsterConfig> Imonsters { get; }
		IGameVariables Ivariables { get; }
	}

	/// <summary>
	/// The dungeon code reads these fields in set ways. Apply adds hp and subtracts damage.
	/// UseItemOnAreaAction treats range as a Manhattan radius. Abilities.CalcArmor sums armor over
	/// every equipped item. PickUpSuitableAmmo compares ammo_type.
	/// </summary>
	public interface IItemConfig
	{
		string id { get; }
		ItemClass itemclass { get; }
		ItemSpeciality speciality { get; }
		ItemTarget target { get; }
		int damage { get; }
		int range { get; }
		int armor { get; }
		/// <summary>
		/// The tests expect a greatsword with 2 here to clear both weapon slots when it is picked
		/// up.
		/// </summary>
		int slots { get; }
		int hp { get; }
		int duration { get; }
		AmmoType ammo_type { get; }
	}

	public interface IMonsterConfig
	{
		string id { get; }
	}

	/// <summary>
	/// Stage.PerformAction subtracts a cost only on success. ReturnTorchAction,
	/// UseItemOnActorAction and UseItemOnAreaAction all charge energy_cost_throw_item.
	/// </summary>
	public interface IGameVariables
	{
		int energy_cost_throw_item { get; }
		int energy_cost_pick_up_item { get; }
		int energy_cost_ranged_attack { get; }
		double weapon_throw_damage_multiplier { get; }
		int skill_ranged_bonus_accuracy { get; }
		int skill_ranged_bonus_hurt { get; }
		/// <summary>
		/// The tests expect raging damage to be multiplied and then added to: with 2 and 1, a base
		/// of 6 gives 13.
		/// </summary>
		double revival_rage_damage_multiplier { get; }
		double revival_rage_damage_addition { get; }
		/// <summary>
		/// The tests' config leaves these at zero, and its damage assertions expect exact values.
		/// </summary>
		int monster_attack_damage_random_pct { get; }
		int hero_attack_damage_random_pct { get; }
	}

	public class GameConfig : IGameConfig
	{
		public IEnumerable<IItemConfig> Iitems { get; set; }
		public IEnumerable<IMonsterConfig> Imonsters { get; set; }
		public IGameVariables Ivariables { get; set; }
	}

	public class ItemConfig : IItemConfig
	{
		public string id { get; set; }
		public ItemClass itemclass { get; set; }
		public ItemSpeciality speciality { get; set; }
		public ItemTarget target { get; set; }
		public int damage { get; set; }
		public int range { get; set; }
		public int armor { get; set; }
		public int slots { get; set; }
		public int hp { get; set; }
		public int duration { get; set; }
		public AmmoType ammo_type { get; set; }
	}

	public class MonsterConfig : IMonsterConfig
	{
		public string id { get; set; }
	}

	public class GameVariables : IGameVariables
	{
		public int energy_cost_throw_item { get; set; }
		public int energy_cost_pick_up_item { get; set; }
		public int energy_cost_ranged_attack { get; set; }
		public double weapon_throw_damage_multiplier { get; set; }
		public int skill_ranged_bonus_accuracy { get; set; }
		public int skill_ranged_bonus_hurt { get; set; }
		public double revival_rage_damage_multiplier { get; set; }
		public double revival_rage_damage_addition { get; set; }
		public int monster_attack_damage_random_pct { get; set; }
		public int hero_attack_damage_random_pct { get; set; }
	}
}

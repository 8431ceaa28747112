/*
 * Settings shared by the config and dungeon code; ammo_type must match for
 * Stage.PickUpSuitableAmmo to move ammo.
 */
namespace EpicQuest.Messages
{
	public enum ItemClass { item, magic, slot, clothing, weapon, prop, trap }

	public enum ItemTarget { none, self, actor, area }

	public enum ItemSpeciality { none, torch, key, poison }

	public enum AmmoType { ammo1, ammo2 }

	public enum HeroSkill { none, ranged }

	public enum MonsterActionState { idle, roam, attack, attack_blind, flee, pick_up }

	public enum AttackResult { hit, hit_weapon_pow_lt_target_armor, missed }
}

/*
 * Extension methods that look item and monster configs up by id, and classify item configs by
 * their class, range, damage, armor, slot count, speciality, target kind and id prefix. The weapon
 * tests (ranged, melee, shield, two-handed, unarmed) all require ItemClass.slot, while
 * IsWeaponOrShield checks ItemClass.weapon.
 */
using System.Linq;
using EpicQuest.Messages;

namespace EpicQuest
{
	public static class GameConfigHelper
    {
        /// <summary>
        /// Returns null when no item has the id, and the first match when several do.
        /// EquippedItem.Restore uses First instead, which throws.
        /// </summary>
        public static IItemConfig FindItem(this IGameConfig gameConfig, string itemId)
        {
            return gameConfig.Iitems.FirstOrDefault(item => item.id == itemId);
        }

        public static IMonsterConfig FindMonster(this IGameConfig gameConfig, string monsterId)
        {
            return gameConfig.Imonsters.FirstOrDefault(monster => monster.id == monsterId);
        }

        #region ItemConfig

        /// <summary>
        /// ItemClass.weapon is not in this list.
        /// </summary>
        public static bool IsItemEquippable(this IItemConfig cfg)
        {
            return  cfg.itemclass == ItemClass.item ||
                    cfg.itemclass == ItemClass.magic ||
                    cfg.itemclass == ItemClass.slot ||
                    cfg.itemclass == ItemClass.clothing;
        }

        /// <summary>
        /// From the inventory, any item with a target qualifies, and so does any magic item.
        /// </summary>
        public static bool CanBeUsedByDraggingToUseItemAreaFromInventory(this IItemConfig cfg)
        {
            return cfg.target != ItemTarget.none || cfg.itemclass == ItemClass.magic;
        }

        /// <summary>
        /// From the stage, only non-magic items aimed at an actor qualify.
        /// </summary>
        public static bool CanBeUsedByDraggingToUseItemAreaFromStage(this IItemConfig cfg)
        {
            return cfg.target == ItemTarget.actor && cfg.itemclass != ItemClass.magic;
        }

        public static bool IsArmor(this IItemConfig cfg)
        {
            return cfg.itemclass == ItemClass.clothing;
        }

        public static bool IsRangedWeapon(this IItemConfig cfg)
        {
            // ShootAction uses this test to decide which equipped weapons can fire.
            return cfg.itemclass == ItemClass.slot && cfg.range > 0;
        }

        public static bool IsUnarmedWeapon(this IItemConfig cfg)
        {
            // Unarmed weapons are recognized only by these id prefixes.
            return cfg.itemclass == ItemClass.slot && (cfg.id.StartsWith("unarmed") || cfg.id.StartsWith("ranged_unarmed"));
        }

        public static bool IsPotion(this IItemConfig cfg)
        {
            return cfg.itemclass == ItemClass.item && cfg.id.StartsWith("potion");
        }

        public static bool IsHealthPotion(this IItemConfig cfg)
        {
            return IsPotion(cfg) && cfg.hp > 0;
        }

        public static bool IsBurningTorch(this IItemConfig cfg)
        {
            return cfg.speciality == ItemSpeciality.torch;
        }

        public static bool IsKey(this IItemConfig cfg)
        {
            return cfg.speciality == ItemSpeciality.key;
        }

        public static bool IsWeaponOrShield(this IItemConfig cfg)
        {
            return cfg.itemclass == ItemClass.weapon;
        }

        public static bool IsTwoHandedWeapon(this IItemConfig cfg)
        {
            // Exactly two slots; any other count is not two-handed.
            return cfg.itemclass == ItemClass.slot && cfg.slots == 2;
        }

        public static bool IsMeleeWeapon(this IItemConfig cfg)
        {
            // An armor value above 0 makes a slot item a shield instead, so IsMeleeWeapon and
            // IsShield never both hold, even for a shield that has damage.
            return cfg.itemclass == ItemClass.slot && cfg.range == 0 && cfg.damage > 0 && cfg.armor <= 0;
        }

        public static bool IsShield(this IItemConfig cfg)
        {
            return cfg.itemclass == ItemClass.slot && cfg.armor > 0;
        }

        public static bool IsUsedByThrowing(this IItemConfig cfg)
        {
            // Area-targeted items are the thrown ones.
            return cfg.target == ItemTarget.area;
        }

        public static bool IsProp(this IItemConfig cfg)
        {
            return cfg.itemclass == ItemClass.prop;
        }

        public static bool IsTrap(this IItemConfig cfg)
        {
            return cfg.itemclass == ItemClass.trap;
        }

        #endregion ItemConfig
    } // end class GameConfigHelper
} // end namespace EpicQuest

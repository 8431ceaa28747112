/*
 * Uses an item on one target, then empties the user's slot. The static Apply holds the effect so
 * that UseItemOnAreaAction can run it once for each actor in range.
 */
using System.Collections.Generic;

namespace EpicQuest.Dungeon
{
	/// <summary>
	/// Uses up an item on one actor: its hp heals the target and its damage hurts it.
	/// </summary>
	public class UseItemOnActorAction : ActionBase
	{
		public override int EnergyCost {
			get { return Stage.GameConfig.Ivariables.energy_cost_throw_item; }
		}

		public UseItemOnActorAction(ItemBagType itemBag, int slotIndex, EquippedItem equippedItem, Actor target)
		{
			this.itemBag = itemBag;
			this.slotIndex = slotIndex;
			this.equippedItem = equippedItem;
			this.target = target;
		}

		public override ActionResult Perform(List<EventBase> events)
		{
			// equippedItem is held in a field, so deleting the slot afterwards does not lose the
			// item being applied.
			Apply(Stage, Actor, equippedItem, target, events);
			Actor.ItemBags[itemBag].Delete(slotIndex);
			return Success();
		}

		internal static void Apply(Stage stage, Actor user, EquippedItem equippedItem, Actor target, List<EventBase> events)
		{
			// Healing has no cap: the tests expect 10 + 5 + 3 = 18 HP.
			target.HP += equippedItem.Config.hp;
			if (equippedItem.Config.damage > 0)
			{
				ConsumeHP(target, equippedItem.Config.damage, events);
			}
			// Death is checked after heal and damage have both been applied, so only the net
			// change counts, and exactly 0 HP is already dead.
			if (target.HP <= 0)
			{
				OnActorDeath(stage, target, user, events, null, ActorDeathType.ThrownItem);
			}
		}

		private ItemBagType itemBag;
		private int slotIndex;
		private EquippedItem equippedItem;
		private Actor target;
	}
}

/*
 * Applies a thrown item to every actor near a target tile, the user included, and then empties the
 * user's slot once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaRio.Math;

namespace EpicQuest.Dungeon
{
	/// <summary>
	/// Uses up a thrown item on every actor within its range of tgtPos, measured as
	/// ShootAction measures it.
	/// </summary>
	public class UseItemOnAreaAction : ActionBase
	{
		public override int EnergyCost {
			get { return Stage.GameConfig.Ivariables.energy_cost_throw_item; }
		}

		public UseItemOnAreaAction(ItemBagType itemBag, int slotIndex, EquippedItem equippedItem, IntVec2 tgtPos)
		{
			this.itemBag = itemBag;
			this.slotIndex = slotIndex;
			this.equippedItem = equippedItem;
			this.tgtPos = tgtPos;
		}

		public override ActionResult Perform(List<EventBase> events)
		{
			// ToList takes a copy, because OnActorDeath removes actors from Stage.Actors while
			// this loop runs.
			foreach (var target in Stage.Actors.ToList())
			{
				// Manhattan distance: range 1 covers the tile and its four neighbours, but not a
				// diagonal, which is 2 away.
				if (Math.Abs(target.Position.x - tgtPos.x) + Math.Abs(target.Position.y - tgtPos.y) <= equippedItem.Config.range)
				{
					UseItemOnActorAction.Apply(Stage, Actor, equippedItem, target, events);
				}
			}
			Actor.ItemBags[itemBag].Delete(slotIndex);
			return Success();
		}

		private ItemBagType itemBag;
		private int slotIndex;
		private EquippedItem equippedItem;
		private IntVec2 tgtPos;
	}
}

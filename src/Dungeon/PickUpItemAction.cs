using System.Linq;
using System.Collections.Generic;
using EpicQuest.Messages;

namespace EpicQuest.Dungeon
{
	public class PickUpItemAction : ActionBase
	{
		public override int EnergyCost {
			get { return Stage.GameConfig.Ivariables.energy_cost_pick_up_item; }
		}

		public PickUpItemAction(string itemId, ItemBagType itemBag, int slotIndex)
		{
			this.itemId = itemId;
			this.itemBag = itemBag;
			this.slotIndex = slotIndex;
		}

		/// <summary>
		/// Checks slot conflicts first and returns Fail before anything changes. After that it
		/// drops any displaced items, equips the new one and reports events.
		/// </summary>
		public override ActionResult Perform(List<EventBase> events)
		{
			var item = Stage.GetItem(itemId);

			// validate
			var equippedItemBag = Actor.ItemBags[itemBag];

			// If picking up a ranged weapon, we cannot be holding any other ranged weapons
			// that are NOT of the same config
			if (GameConfigHelper.IsRangedWeapon(item.Config))
			{
				// Only one kind of ranged weapon may be held at a time. The target slot is skipped
				// because whatever is there gets replaced.
				for (var i = 0; i < equippedItemBag.Size; i++)
				{
					if (i == slotIndex)
					{
						continue;
					}

					if (equippedItemBag.IsSlotEmpty(i))
					{
						continue;
					}

					var equippedItem = equippedItemBag.Get(i);
					if (GameConfigHelper.IsRangedWeapon(equippedItem.Config) && equippedItem.Config.id != item.Config.id)
					{
						return Fail();
					}
				}
			}

			// if picking up a weapon, no two-handed weapon may be held in another slot
			if (item.Config.itemclass == ItemClass.weapon)
			{
				// A held two-handed weapon blocks any new weapon in another slot.
				for (var i = 0; i < equippedItemBag.Size; i++)
				{
					if (i == slotIndex)
					{
						continue;
					}
					if (equippedItemBag.IsSlotEmpty(i))
					{
						continue;
					}
					if (GameConfigHelper.IsTwoHandedWeapon(equippedItemBag.Get(i).Config))
					{
						return Fail();
					}
				}
			}

			// also if item being picked is two-handed, 
			// the other item might need to be dropped
			var itemToBeDraggedSlot = new List<int>();
			var dropRangedAmmo = false;
			// A two-handed weapon clears every occupied slot, including the target slot.
			if (GameConfigHelper.IsTwoHandedWeapon(item.Config))
			{
				for (var i = 0; i < equippedItemBag.Size; i++)
				{
					if (equippedItemBag.IsSlotEmpty(i))
					{
						continue;
					}
					itemToBeDraggedSlot.Add(i);
					if (GameConfigHelper.IsRangedWeapon(equippedItemBag.Get(i).Config))
					{
						dropRangedAmmo = true;
					}
				}
			}
			else if (equippedItemBag.IsSlotEmpty(slotIndex) == false)
			{
				itemToBeDraggedSlot.Add(slotIndex);
				var itemToBeDragged = equippedItemBag.Get(slotIndex);
				// If we are picking up a ranged weapon and we are dropping one we already have with ammo,
				// we need to drop the ammo on that other weapon.
				if (GameConfigHelper.IsRangedWeapon(itemToBeDragged.Config) && Actor.GetRangedWeaponCount() <= 1 && item.ItemId != itemToBeDragged.Id)
				{
					dropRangedAmmo = true;
				}
			}

			// drop the items that are to be dragged
			Item[] droppedItems = null;
			if (itemToBeDraggedSlot.Count > 0)
			{
				droppedItems = new Item[itemToBeDraggedSlot.Count];
				for (var i = 0; i < itemToBeDraggedSlot.Count; i++)
				{
					var equippedItem = equippedItemBag.Get(itemToBeDraggedSlot[i]);
					var itemAmmo = 0;
					if (dropRangedAmmo && GameConfigHelper.IsRangedWeapon(equippedItem.Config))
					{
						itemAmmo = Actor.RangedAmmo;
						// Ammo is moved to the dropped weapon and cleared on the actor before the
						// slot is deleted. This is done per dropped ranged weapon, so only the
						// first one gets the ammo.
						Actor.RangedAmmo = 0; // lose ammo when picking up new item
					}
					// The dropped item gets a new stage id and keeps its Ticks. It lands on the
					// actor's own tile.
					droppedItems[i] = new Item(Stage.GameConfig.Ivariables, GameConfigHelper.FindItem(Stage.GameConfig, equippedItem.Id), Stage.GetNextItemId(), Actor.Position, itemAmmo, 0, null, equippedItem.Ticks); // drop item
					Stage.AddItem(droppedItems[i]); // add replaced item to stage
					equippedItemBag.Delete(itemToBeDraggedSlot[i]); // delete item from actor
					// create event
					events.Add(new StageActorDroppedItemEvent
					{
						actor = Actor,
						itemBag = itemBag,
						slotIndex = itemToBeDraggedSlot[i],
						item = droppedItems[i],
						reason = StageActorDroppedItemEvent.Reason.Replace
					});
				}
			}

			var actorItem = new EquippedItem(item.Config);
			actorItem.Ticks = item.Ticks;
			Actor.AddItem(actorItem, itemBag, slotIndex); // add item to actor
			// Ammo carried by the ground item is added to the actor.
			Actor.AddAmmo(item.Ammo);

			Stage.RemoveItem(itemId); // remove item from stage

			// did we get new items to ground?
			var pickableItems = Stage.GetItemsAtShape(Actor.Position, Actor.Shape, it => GameConfigHelper.IsItemEquippable(it.Config)).ToArray();
			if (pickableItems.Length > 0)
			{
				events.Add(new StageActorFoundItemsEvent
				{
					actor = Actor,
					pickableItems = pickableItems,
					didPickUpAmmo = false
				});
			}

			events.Add(new StageActorPickedUpItemEvent
			{
				actor = Actor,
				item = item,
				pickableItems = pickableItems,
				replacedItems = droppedItems
			});

			return Success();
		}

		private string itemId;
		private ItemBagType itemBag;
		private int slotIndex;
	}
}

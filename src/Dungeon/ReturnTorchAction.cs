using System.Collections.Generic;
using TorvaRio.Math;

namespace EpicQuest.Dungeon
{
	/// <summary>
	/// Puts a burning torch from a bag into the empty torch holder at tgtPos.
	/// </summary>
	public class ReturnTorchAction : ActionBase
	{
		public override int EnergyCost {
			get { return Stage.GameConfig.Ivariables.energy_cost_throw_item; }
		}

		public ReturnTorchAction(ItemBagType itemBag, int slotIndex, IntVec2 tgtPos)
		{
			this.itemBag = itemBag;
			this.slotIndex = slotIndex;
			this.tgtPos = tgtPos;
		}

		public override ActionResult Perform(List<EventBase> events)
		{
			Stage.Map.Set(tgtPos, Tile.EmptyTorchTileToTorch(Stage.Map.Get(tgtPos)));
			Actor.ItemBags[itemBag].Delete(slotIndex);
			Stage.Lighting.Refresh();
			return Success();
		}

		private ItemBagType itemBag;
		private int slotIndex;
		private IntVec2 tgtPos;
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using EpicQuest.Messages;
using TorvaRio.Math;

namespace EpicQuest.Dungeon
{
	/// <summary>
	/// One dungeon level: its map, actors and ground items. The host performs every action
	/// through PerformAction.
	/// </summary>
	public class Stage
	{
		public Stage(IGameConfig gameConfig, Map map, Random rnd)
		{
			this.GameConfig = gameConfig;
			this.Map = map;
			this.Rnd = rnd;
			this.Lighting = new Lighting(this);
		}

		public IGameConfig GameConfig { get; private set; }
		public Map Map { get; private set; }
		public Lighting Lighting { get; private set; }
		public Random Rnd { get; private set; }

		public readonly List<Actor> Actors = new List<Actor>();
		public readonly List<Item> Items = new List<Item>();
		private int nextItemId = 0;

		public void AddActor(Actor actor)
		{
			Actors.Add(actor);
		}

		public void RemoveActor(Actor actor)
		{
			Actors.Remove(actor);
		}

		public Actor GetActorAt(IntVec2 pos)
		{
			return Actors.FirstOrDefault(actor => actor.Shape.Contains(pos - actor.Position));
		}

		public void AddItem(Item item)
		{
			Items.Add(item);
		}

		public Item GetItem(string id)
		{
			return Items.FirstOrDefault(item => item.Id == id);
		}

		public void RemoveItem(string id)
		{
			Items.Remove(GetItem(id));
		}

		public string GetNextItemId()
		{
			return "item" + (++nextItemId);
		}

		public IEnumerable<Item> GetItemsAtShape(IntVec2 pos, Shape shape, Func<Item, bool> filter)
		{
			return Items.Where(item => shape.Contains(item.Position - pos) && filter(item));
		}

		/// <summary>
		/// Moves the ammo of the items under the actor that fit its ranged weapon onto the actor.
		/// </summary>
		public int PickUpSuitableAmmo(Actor actor)
		{
			var weapon = actor.GetRangedWeapon();
			var amount = 0;
			foreach (var item in GetItemsAtShape(actor.Position, actor.Shape, it => it.Ammo > 0 && it.Config.ammo_type == weapon.Config.ammo_type))
			{
				amount += item.Ammo;
				item.Ammo = 0;
			}
			actor.AddAmmo(amount);
			return amount;
		}

		/// <summary>
		/// True when pos is on the map and no unwalkable tile stands between the actor and pos.
		/// </summary>
		public bool CanSee(Actor actor, IntVec2 pos)
		{
			if (!Map.Contains(pos))
				return false;
			int dx = Math.Abs(pos.x - actor.Position.x), dy = -Math.Abs(pos.y - actor.Position.y);
			int sx = actor.Position.x < pos.x ? 1 : -1, sy = actor.Position.y < pos.y ? 1 : -1;
			int err = dx + dy;
			var p = actor.Position;
			while (p != pos)
			{
				int e2 = 2 * err;
				if (e2 >= dy) { err += dy; p.x += sx; }
				if (e2 <= dx) { err += dx; p.y += sy; }
				if (p != pos && !Tile.IsWalkable(Map.Get(p)))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Performs the action, or the alternative it returns in its place, and on success takes
		/// the energy cost of the action that succeeded from the actor.
		/// </summary>
		public ActionResult PerformAction(Actor actor, ActionBase action, List<EventBase> events)
		{
			while (true)
			{
				action.Stage = this;
				action.Actor = actor;
				var result = action.Perform(events);
				if (result.Alternative == null)
				{
					if (result.Succeeded)
						actor.Energy -= action.EnergyCost;
					return result;
				}
				action = result.Alternative;
			}
		}
	}
}

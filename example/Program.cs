/*
 * Drives the library as a host would: it builds a walled room with an empty torch holder, a seeded
 * stage, a hero and a goblin, then runs a fixed list of actions. Each action goes through Perform,
 * which passes it to Stage.PerformAction with a fresh event list and prints every event's public
 * fields by reflection. The order of the calls matters: the bow is picked up into weapons slot 0
 * before it is shot, and it is dropped before the last shot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EpicQuest;
using EpicQuest.Dungeon;
using EpicQuest.Messages;
using TorvaRio.Math;

namespace Example
{
	/// <summary>
	/// Plays the host's part: builds a room, a config, a hero and a goblin, performs the
	/// library's actions through Stage.PerformAction and prints what each reports.
	/// </summary>
	static class Program
	{
		/// <summary>
		/// Main looks items up by these ids, so an id renamed here must be renamed there too.
		/// </summary>
		static readonly GameConfig Config = new GameConfig {
			Iitems = new IItemConfig[] {
				new ItemConfig { id = "bow", itemclass = ItemClass.slot, range = 3, damage = 3, ammo_type = AmmoType.ammo1 },
				new ItemConfig { id = "dagger", itemclass = ItemClass.weapon, damage = 4 },
				new ItemConfig { id = "potion_health", itemclass = ItemClass.item, target = ItemTarget.actor, hp = 6 },
				new ItemConfig { id = "torch", itemclass = ItemClass.item, speciality = ItemSpeciality.torch },
				new ItemConfig { id = "firebomb", itemclass = ItemClass.item, target = ItemTarget.area, range = 1, damage = 5 },
			},
			Imonsters = new IMonsterConfig[] { new MonsterConfig { id = "goblin" } },
			Ivariables = new GameVariables {
				energy_cost_throw_item = 10, energy_cost_pick_up_item = 5, energy_cost_ranged_attack = 20,
				weapon_throw_damage_multiplier = 1.5, skill_ranged_bonus_accuracy = 2, skill_ranged_bonus_hurt = 1,
				revival_rage_damage_multiplier = 2, revival_rage_damage_addition = 1,
				monster_attack_damage_random_pct = 20, hero_attack_damage_random_pct = 20,
			},
		};

		static void Main()
		{
			// a 9x7 room walled round, with an empty torch holder facing east on the west wall
			var map = new Map(9, 7);
			// Only cells with x 0 or 8, or y 0 or 6, become wall, so the floor runs from (1, 1) to
			// (7, 5).
			for (int x = 0; x < 9; x++)
				for (int y = 0; y < 7; y++)
					if (x == 0 || y == 0 || x == 8 || y == 6)
						map.Set(new IntVec2(x, y), TileType.Wall);
			// Set after the loop so that it overwrites the wall already placed at (0, 3).
			var holder = new IntVec2(0, 3);
			map.Set(holder, TileType.EmptyTorchE);

			// A fixed seed, so any roll drawn from stage.Rnd comes out the same on every run.
			var stage = new Stage(Config, map, new Random(7));
			var hero = new Actor("hero", true, new IntVec2(2, 3), Shape.tile) { HP = 8, Energy = 200, BaseStrength = 4, BaseAccuracy = 6, BaseEvasion = 3, Skill = HeroSkill.ranged };
			var goblin = new Actor("goblin", false, new IntVec2(6, 3), Shape.tile) { HP = 30, Energy = 200, BaseStrength = 3, BaseAccuracy = 4, BaseEvasion = 2, BaseArmor = 1 };
			stage.AddActor(hero);
			stage.AddActor(goblin);
			// Slot 1 leaves weapons slot 0 free for the bow; AddItem overwrites a slot without
			// checking it.
			hero.AddItem(new EquippedItem(Config.FindItem("dagger")), ItemBagType.Weapons, 1);
			hero.AddItem(new EquippedItem(Config.FindItem("potion_health")), ItemBagType.Items, 0);
			hero.AddItem(new EquippedItem(Config.FindItem("torch")), ItemBagType.Items, 1);
			hero.AddItem(new EquippedItem(Config.FindItem("firebomb")), ItemBagType.Items, 2);
			// The bow lies on the hero's own tile with 3 ammo, and its stage id comes from
			// GetNextItemId.
			var bow = new Item(Config.Ivariables, Config.FindItem("bow"), stage.GetNextItemId(), hero.Position, 3, 0, null, 0);
			stage.AddItem(bow);
			// IsLit only reads the set built here, so Refresh has to follow the map and item
			// setup.
			stage.Lighting.Refresh();

			Perform(stage, hero, "pick up the bow", new PickUpItemAction(bow.Id, ItemBagType.Weapons, 0));
			Perform(stage, hero, "shoot the goblin", new ShootAction(goblin.Position));
			Perform(stage, hero, "throw the dagger at the goblin", new DropItemAction(ItemBagType.Weapons, 1, goblin.Position));
			// Dropped on the hero's own tile, the potion targets the hero; UseItemOnActorAction
			// adds its hp with no cap, so HP 8 would become 14.
			Perform(stage, hero, "drink the potion", new DropItemAction(ItemBagType.Items, 0, hero.Position));
			// A firebomb with range 1 reaches only actors at Manhattan distance 1 or less from the
			// goblin, and the hero is 4 away.
			Perform(stage, hero, "throw the firebomb at the goblin", new DropItemAction(ItemBagType.Items, 2, goblin.Position));
			Perform(stage, hero, "return the torch to its holder", new DropItemAction(ItemBagType.Items, 1, holder));
			Perform(stage, hero, "drop the bow on the floor", new DropItemAction(ItemBagType.Weapons, 0, new IntVec2(3, 4)));
			Perform(stage, hero, "shoot with no ammo left", new ShootAction(goblin.Position));

			foreach (var actor in new[] { hero, goblin })
				Console.WriteLine("{0}: HP {1}, ammo {2}, on stage {3}", actor.Id, actor.HP, actor.RangedAmmo, stage.Actors.Contains(actor));
			// Refresh counts a torch's own cell within its radius, so the holder is lit once it
			// turns into a torch.
			Console.WriteLine("torch holder {0} lit: {1}", holder, stage.Lighting.IsLit(holder));
		}

		/// <summary>
		/// A new list per action means each printout shows only the events of that action.
		/// </summary>
		static void Perform(Stage stage, Actor actor, string what, ActionBase action)
		{
			var events = new List<EventBase>();
			// The result comes from whichever action ended the alternative chain, and energy is
			// charged only when it succeeded.
			var result = stage.PerformAction(actor, action, events);
			Console.WriteLine("{0}: {1}", what, result.Succeeded ? "succeeded" : "failed");
			// The event classes use public fields, which GetFields finds; properties would not be
			// listed.
			foreach (var e in events)
				Console.WriteLine("  {0} {1}", e.GetType().Name, string.Join(", ", e.GetType().GetFields().Select(f => f.Name + "=" + Describe(f.GetValue(e)))));
		}

		static string Describe(object value)
		{
			if (value is Actor) return ((Actor) value).Id;
			if (value is Item) return ((Item) value).ItemId;
			if (value is EquippedItem) return ((EquippedItem) value).Id;
			// A null array is not an Item[] here, so it falls through and prints as "-".
			if (value is Item[]) return "[" + string.Join(" ", ((Item[]) value).Select(Describe)) + "]";
			return value == null ? "-" : value.ToString();
		}
	}
}

/*
 * Runs xUnit tests of the dungeon actions, shapes, restore and config helpers. xUnit builds a new
 * class instance for each test, so every test starts from the constructor's room, hero and empty
 * event list. The helpers add actors, items and equipment, and Perform feeds every action into the
 * one events list. Assertions on events therefore see everything that the test performed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EpicQuest;
using EpicQuest.Dungeon;
using EpicQuest.Messages;
using TorvaRio.Math;
using Xunit;

namespace EpicQuest.Tests
{
	public class DungeonTests
	{
		/// <summary>
		/// It differs from the example's config: the bow poisons for 3 ticks, the crossbow uses
		/// ammo2, and the damage spread settings stay at zero. Many expected numbers below are
		/// worked out from these values.
		/// </summary>
		static readonly GameConfig Config = new GameConfig {
			Iitems = new IItemConfig[] {
				new ItemConfig { id = "bow", itemclass = ItemClass.slot, range = 3, damage = 2, speciality = ItemSpeciality.poison, duration = 3 },
				new ItemConfig { id = "crossbow", itemclass = ItemClass.slot, range = 4, damage = 3, ammo_type = AmmoType.ammo2 },
				new ItemConfig { id = "greatsword", itemclass = ItemClass.slot, slots = 2, damage = 6 },
				new ItemConfig { id = "shield", itemclass = ItemClass.slot, damage = 1, armor = 2 },
				new ItemConfig { id = "unarmed_fist", itemclass = ItemClass.slot, damage = 1 },
				new ItemConfig { id = "dagger", itemclass = ItemClass.weapon, damage = 4 },
				new ItemConfig { id = "potion_health", itemclass = ItemClass.item, target = ItemTarget.actor, hp = 5 },
				new ItemConfig { id = "scroll_heal", itemclass = ItemClass.magic, target = ItemTarget.self, hp = 3 },
				new ItemConfig { id = "magic_bolt", itemclass = ItemClass.magic, target = ItemTarget.actor, damage = 4 },
				new ItemConfig { id = "firebomb", itemclass = ItemClass.item, target = ItemTarget.area, range = 1, damage = 3 },
				new ItemConfig { id = "torch", itemclass = ItemClass.item, speciality = ItemSpeciality.torch },
			},
			Imonsters = new IMonsterConfig[] { new MonsterConfig { id = "goblin" } },
			Ivariables = new GameVariables {
				energy_cost_throw_item = 10, energy_cost_pick_up_item = 5, energy_cost_ranged_attack = 20,
				weapon_throw_damage_multiplier = 1.5, skill_ranged_bonus_accuracy = 2, skill_ranged_bonus_hurt = 1,
				revival_rage_damage_multiplier = 2, revival_rage_damage_addition = 1,
			},
		};

		readonly Stage stage;
		readonly Actor hero;
		/// <summary>
		/// Shared by every Perform call in a test, so a test that performs twice sees both actions'
		/// events.
		/// </summary>
		readonly List<EventBase> events = new List<EventBase>();

		/// <summary>
		/// An 8x8 room walled round, with an empty torch holder facing east at (0, 4), and a hero
		/// at (1, 1) with 100 energy and 10 HP.
		/// </summary>
		public DungeonTests()
		{
			var map = new Map(8, 8);
			// Writes row 0, row 7, column 0 and column 7, so the floor runs from (1, 1) to (6, 6).
			for (int i = 0; i < 8; i++)
			{
				map.Set(new IntVec2(i, 0), TileType.Wall);
				map.Set(new IntVec2(i, 7), TileType.Wall);
				map.Set(new IntVec2(0, i), TileType.Wall);
				map.Set(new IntVec2(7, i), TileType.Wall);
			}
			// Comes after the loop so that it overwrites the wall already placed at (0, 4).
			map.Set(new IntVec2(0, 4), TileType.EmptyTorchE);
			// The fixed seed is what ThrowAndShoot_CountRangedAccuracyBonusOnce relies on: any
			// roll drawn earlier would change the outcome.
			stage = new Stage(Config, map, new Random(1));
			hero = AddActor("hero", true, 1, 1);
		}

		Actor AddActor(string id, bool isHero, int x, int y)
		{
			// Expected values start from these: 10 HP, 100 energy, strength 5 and accuracy 4.
			// Evasion and armor are 0 unless a test sets them.
			var actor = new Actor(id, isHero, new IntVec2(x, y), Shape.tile) { HP = 10, Energy = 100, BaseStrength = 5, BaseAccuracy = 4 };
			stage.AddActor(actor);
			return actor;
		}

		static EquippedItem Equip(Actor actor, string itemId, ItemBagType bag, int slot)
		{
			// FindItem gives null for an unknown id, so a mistyped id passes null to EquippedItem.
			var item = new EquippedItem(Config.FindItem(itemId));
			actor.AddItem(item, bag, slot);
			return item;
		}

		Item AddItem(string itemId, int x, int y, int ammo)
		{
			// Stage ids count up as "item1", "item2" and so on; they differ from the config id in
			// ItemId.
			var item = new Item(Config.Ivariables, Config.FindItem(itemId), stage.GetNextItemId(), new IntVec2(x, y), ammo, 0, null, 0);
			stage.AddItem(item);
			return item;
		}

		bool Perform(Actor actor, ActionBase action)
		{
			return stage.PerformAction(actor, action, events).Succeeded;
		}

		[Fact]
		public void Drop_ToEmptyFloor_LeavesItemThere()
		{
			Equip(hero, "dagger", ItemBagType.Weapons, 0);

			Assert.True(Perform(hero, new DropItemAction(ItemBagType.Weapons, 0, new IntVec2(3, 3))));

			Assert.True(hero.Weapons.IsSlotEmpty(0));
			// 100 energy minus the throw cost of 10.
			Assert.Equal(90, hero.Energy);
			var dropped = Assert.IsType<StageActorDroppedItemEvent>(Assert.Single(events));
			Assert.Equal(StageActorDroppedItemEvent.Reason.ThrownToEmpty, dropped.reason);
			Assert.Equal("dagger", stage.GetItemsAtShape(new IntVec2(3, 3), Shape.tile, it => true).Single().ItemId);
		}

		[Fact]
		public void Throw_WeaponAtActor_HitsAndKills()
		{
			Equip(hero, "dagger", ItemBagType.Weapons, 0);
			hero.Buffs.Add(new Buff(5) { RevivalRage = true });
			var goblin = AddActor("goblin", false, 3, 1);

			Assert.True(Perform(hero, new DropItemAction(ItemBagType.Weapons, 0, goblin.Position)));

			// strength 5 + dagger 4 * 1.5 = 11, raging: 11 * 2 + 1 = 23
			var threw = events.OfType<StageActorThrewItemEvent>().Single();
			Assert.Equal(AttackResult.hit, threw.result);
			Assert.Equal(23, threw.damage);
			// 10 − 23 = −13: HP can go below zero.
			Assert.Equal(-13, goblin.HP);
			Assert.Equal(ActorDeathType.ThrownItem, events.OfType<StageActorDiedEvent>().Single().deathType);
			// OnActorDeath took the goblin out of Stage.Actors, so nothing is found at its tile.
			Assert.Null(stage.GetActorAt(goblin.Position));
		}

		[Fact]
		public void Throw_AtRagingTarget_IsBlocked()
		{
			Equip(hero, "dagger", ItemBagType.Weapons, 0);
			// Accuracy 20 makes a miss unlikely, so the result comes from the target's rage, and
			// the goblin keeps all 10 HP.
			hero.BaseAccuracy = 20;
			var goblin = AddActor("goblin", false, 3, 1);
			goblin.Buffs.Add(new Buff(5) { RevivalRage = true });

			Assert.True(Perform(hero, new DropItemAction(ItemBagType.Weapons, 0, goblin.Position)));

			var threw = events.OfType<StageActorThrewItemEvent>().Single();
			Assert.Equal(AttackResult.hit_weapon_pow_lt_target_armor, threw.result);
			Assert.Equal(10, goblin.HP);
		}

		[Fact]
		public void Throw_RangedWeapon_CarriesAmmoToTarget()
		{
			// Both actors hold a bow with the same ammo type, so all 4 of the hero's ammo is
			// expected to go to the goblin.
			Equip(hero, "bow", ItemBagType.Weapons, 0);
			hero.RangedAmmo = 4;
			var goblin = AddActor("goblin", false, 3, 1);
			Equip(goblin, "bow", ItemBagType.Weapons, 0);

			Assert.True(Perform(hero, new DropItemAction(ItemBagType.Weapons, 0, goblin.Position)));

			Assert.Equal(0, hero.RangedAmmo);
			Assert.Equal(4, goblin.RangedAmmo);
			Assert.Equal(4, events.OfType<StageActorPickedUpAmmoEvent>().Single().amount);
			Assert.Equal(StageActorDroppedItemEvent.Reason.Thrown, events.OfType<StageActorDroppedItemEvent>().Single().reason);
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void ThrowAndShoot_CountRangedAccuracyBonusOnce(bool shoot)
		{
			Equip(hero, "bow", ItemBagType.Weapons, 0);
			Equip(hero, "dagger", ItemBagType.Weapons, 1);
			// One ammo, so the shot variant is able to fire; the throw variant uses the dagger in
			// slot 1.
			hero.RangedAmmo = 1;
			hero.Skill = HeroSkill.ranged;
			hero.BaseAccuracy = 0;
			var goblin = AddActor("goblin", false, 3, 1);
			goblin.BaseEvasion = 4;

			Assert.True(Perform(hero, shoot ? new ShootAction(goblin.Position) : new DropItemAction(ItemBagType.Weapons, 1, goblin.Position)));

			// accuracy 0 + 2 against evasion 4 hits with chance 0.12, so the stage's first roll,
			// about 0.25, misses; with the bonus counted twice the chance would be 0.5
			Assert.Equal(10, goblin.HP);
		}

		[Fact]
		public void Drop_IsRefused_OnWallOutOfSightAndForMagicOnFloor()
		{
			Equip(hero, "magic_bolt", ItemBagType.Items, 0);
			// The wall at (3, 1) stands between the hero at (1, 1) and (5, 1). The diagonal to (5,
			// 5) crosses only floor, at (2, 2), (3, 3) and (4, 4). Stage.CanSee does not test the
			// end tile, so it accepts (0, 1) by itself.
			stage.Map.Set(new IntVec2(3, 1), TileType.Wall);

			Assert.False(DropItemAction.CanDropItem(stage, hero, Config.FindItem("dagger"), new IntVec2(0, 1)));
			Assert.False(DropItemAction.CanDropItem(stage, hero, Config.FindItem("dagger"), new IntVec2(5, 1)));
			Assert.True(DropItemAction.CanDropItem(stage, hero, Config.FindItem("dagger"), new IntVec2(5, 5)));
			// A magic_bolt aimed at a floor tile with no actor on it is refused. The slot keeps
			// the item, and no energy is charged.
			Assert.False(Perform(hero, new DropItemAction(ItemBagType.Items, 0, new IntVec2(2, 2))));
			Assert.False(hero.ItemBags[ItemBagType.Items].IsSlotEmpty(0));
			Assert.Equal(100, hero.Energy);
		}

		[Fact]
		public void ReturnTorch_LightsTheHolder()
		{
			Equip(hero, "torch", ItemBagType.Items, 0);
			// Two tiles east of the holder, on the same row.
			hero.Position = new IntVec2(2, 4);
			var holder = new IntVec2(0, 4);

			Assert.True(DropItemAction.CanDropItem(stage, hero, Config.FindItem("torch"), holder));
			Assert.True(Perform(hero, new DropItemAction(ItemBagType.Items, 0, holder)));

			// EmptyTorchTileToTorch shifts EmptyTorchE by the same offset as EmptyTorchN to
			// TorchN, giving TorchE.
			Assert.Equal(TileType.TorchE, stage.Map.Get(holder));
			Assert.True(hero.ItemBags[ItemBagType.Items].IsSlotEmpty(0));
			// Seen from (0, 4), cell (2, 4) has a squared distance of 4, within 9; cell (5, 4) has
			// 25, outside it.
			Assert.True(stage.Lighting.IsLit(new IntVec2(2, 4)));
			Assert.False(stage.Lighting.IsLit(new IntVec2(5, 4)));
			Assert.Equal(90, hero.Energy);
		}

		[Fact]
		public void UseItem_HealsTargetAndMagicSelf()
		{
			Equip(hero, "potion_health", ItemBagType.Items, 0);
			Equip(hero, "scroll_heal", ItemBagType.Items, 1);

			// The potion targets an actor and the scroll targets the user, so dropping both on the
			// hero's own tile heals 5 + 3.
			Assert.True(Perform(hero, new DropItemAction(ItemBagType.Items, 0, hero.Position)));
			Assert.True(Perform(hero, new DropItemAction(ItemBagType.Items, 1, hero.Position)));

			Assert.Equal(18, hero.HP);
			Assert.Empty(hero.ItemBags[ItemBagType.Items].Items);
			// Used-up items are not left lying on the stage.
			Assert.Empty(stage.Items);
		}

		[Fact]
		public void AreaItem_HurtsActorsInRange()
		{
			Equip(hero, "firebomb", ItemBagType.Items, 0);
			// Seen from (4, 4), "near" is 0 away, "next" is 1 and "far" is 2 on the diagonal. The
			// hero at (1, 1) is 6 away, so only the first two lose 3 HP.
			var near = AddActor("near", false, 4, 4);
			var next = AddActor("next", false, 5, 4);
			var far = AddActor("far", false, 5, 5);

			Assert.True(Perform(hero, new DropItemAction(ItemBagType.Items, 0, new IntVec2(4, 4))));

			Assert.Equal(new[] { 7, 7, 10, 10 }, new[] { near.HP, next.HP, far.HP, hero.HP });
			Assert.True(hero.ItemBags[ItemBagType.Items].IsSlotEmpty(0));
		}

		[Fact]
		public void PickUp_EquipsItemAndItsAmmo()
		{
			var bow = AddItem("bow", 1, 1, 3);
			// The potion shares the tile, so it should be reported as still pickable after the bow
			// is taken.
			AddItem("potion_health", 1, 1, 0);

			Assert.True(Perform(hero, new PickUpItemAction(bow.Id, ItemBagType.Weapons, 0)));

			Assert.Equal("bow", hero.Weapons.Get(0).Id);
			Assert.Equal(3, hero.RangedAmmo);
			Assert.Null(stage.GetItem(bow.Id));
			Assert.Equal("potion_health", events.OfType<StageActorFoundItemsEvent>().Single().pickableItems.Single().ItemId);
			// 100 minus the pick-up cost of 5.
			Assert.Equal(95, hero.Energy);
		}

		[Fact]
		public void PickUp_RefusesSecondKindOfRangedWeapon()
		{
			Equip(hero, "bow", ItemBagType.Weapons, 0);
			var crossbow = AddItem("crossbow", 1, 1, 0);

			// The hero already holds a bow; the refusal must leave slot 1 empty and the same
			// crossbow object on the stage.
			Assert.False(Perform(hero, new PickUpItemAction(crossbow.Id, ItemBagType.Weapons, 1)));

			Assert.True(hero.Weapons.IsSlotEmpty(1));
			Assert.Same(crossbow, stage.GetItem(crossbow.Id));
		}

		[Fact]
		public void PickUp_TwoHanderClearsBothSlots()
		{
			Equip(hero, "bow", ItemBagType.Weapons, 0);
			Equip(hero, "shield", ItemBagType.Weapons, 1);
			hero.RangedAmmo = 5;
			// The greatsword takes 2 slots, so it pushes out both the bow and the shield, and each
			// gives a Replace event. The hero's 5 ammo goes to the floor with the bow.
			var sword = AddItem("greatsword", 1, 1, 0);

			Assert.True(Perform(hero, new PickUpItemAction(sword.Id, ItemBagType.Weapons, 0)));

			Assert.Equal("greatsword", hero.Weapons.Get(0).Id);
			Assert.True(hero.Weapons.IsSlotEmpty(1));
			Assert.Equal(0, hero.RangedAmmo);
			Assert.Equal(5, stage.Items.Single(it => it.ItemId == "bow").Ammo);
			Assert.Equal(2, events.OfType<StageActorDroppedItemEvent>().Count(e => e.reason == StageActorDroppedItemEvent.Reason.Replace));
		}

		[Fact]
		public void Shoot_HitsAndPoisons()
		{
			Equip(hero, "bow", ItemBagType.Weapons, 0);
			hero.RangedAmmo = 2;
			hero.Buffs.Add(new Buff(5) { RevivalRage = true });
			var goblin = AddActor("goblin", false, 4, 1);
			// 20 − 13 = 7. The bow's poison shows up as the only buff without RevivalRage, lasting
			// its configured 3 ticks.
			goblin.HP = 20;

			Assert.True(ShootAction.CanShoot(stage, hero, goblin.Position));
			Assert.True(Perform(hero, new ShootAction(goblin.Position)));

			// raging strength 5 * 2 + 1 = 11, plus the bow's 2
			Assert.Equal(7, goblin.HP);
			Assert.Equal(3, goblin.Buffs.Single(buff => !buff.RevivalRage).Duration);
			Assert.Equal(1, hero.RangedAmmo);
			Assert.Equal(AttackResult.hit, events.OfType<StageActorShotEvent>().Single().result);
			// 100 minus the ranged attack cost of 20.
			Assert.Equal(80, hero.Energy);
		}

		[Fact]
		public void Shoot_FailsOutOfRangeOrWithoutAmmo()
		{
			Equip(hero, "bow", ItemBagType.Weapons, 0);
			hero.RangedAmmo = 2;
			var far = new IntVec2(6, 6);

			Assert.False(ShootAction.CanShoot(stage, hero, far));
			Assert.False(Perform(hero, new ShootAction(far)));
			Assert.Equal(2, hero.RangedAmmo);

			// With no ammo even (3, 1), two tiles away, cannot be shot. Neither failed attempt
			// charges energy or adds an event.
			hero.RangedAmmo = 0;
			Assert.False(ShootAction.CanShoot(stage, hero, new IntVec2(3, 1)));
			Assert.False(Perform(hero, new ShootAction(new IntVec2(3, 1))));
			Assert.Equal(100, hero.Energy);
			Assert.Empty(events);
		}

		[Fact]
		public void Restore_MonsterState_KeepsEverySavedMember()
		{
			var saved = new MonsterState {
				ActionState = MonsterActionState.flee,
				LastHeroSeenPosition = new IntVec2(1, 2),
				LastAttackedFromPosition = new IntVec2(3, 4),
				AttackBlindDidTargetActor = true,
				RoamTankDir = Direction.S,
				FleeTargetActorId = "hero",
				LootItems = new List<string> { "dagger" },
			};

			var state = MonsterState.Restore(Config, saved);
			// Changing the saved list after Restore must leave state.LootItems alone, so Restore
			// has to copy the list.
			saved.LootItems.Add("bow");

			Assert.Equal(MonsterActionState.flee, state.ActionState);
			Assert.Equal(new IntVec2(1, 2), state.LastHeroSeenPosition);
			Assert.Equal(new IntVec2(3, 4), state.LastAttackedFromPosition);
			Assert.True(state.AttackBlindDidTargetActor);
			Assert.Equal(Direction.S, state.RoamTankDir);
			Assert.Equal("hero", state.FleeTargetActorId);
			Assert.Equal(new[] { "dagger" }, state.LootItems);
		}

		[Fact]
		public void Restore_EquippedItemAndShape()
		{
			var item = EquippedItem.Restore(Config, new EquippedItem(Config.FindItem("bow")) { Ticks = 7 });
			// The mask 0b1011 sets bits 0, 1 and 3 on a width of 2, which gives cells (0, 0), (1,
			// 0) and (1, 1).
			var shape = Shape.Restore(Config, new Shape(2, 2, 0b1011));

			Assert.Equal("bow", item.Config.id);
			Assert.Equal(7, item.Ticks);
			Assert.Equal(new[] { new IntVec2(0, 0), new IntVec2(1, 0), new IntVec2(1, 1) }, shape.Enumerate());
		}

		[Fact]
		public void Restore_EquippedItemWithUnknownId_Throws()
		{
			var gone = new EquippedItem(new ItemConfig { id = "gone" });

			Assert.Throws<InvalidOperationException>(() => EquippedItem.Restore(Config, gone));
		}

		[Fact]
		public void Shape_Geometry()
		{
			var rect = Shape.Rectangle(2, 3);
			// The mask 0b1101 sets bits 0, 2 and 3, which gives cells (0, 0), (0, 1) and (1, 1);
			// cell (1, 0) is empty.
			var ell = new Shape(2, 2, 0b1101);

			Assert.Equal(0x3F, rect.Mask);
			Assert.True(rect.Contains(new IntVec2(1, 2)));
			Assert.False(rect.Contains(new IntVec2(2, 0)));
			Assert.False(ell.Contains(new IntVec2(1, 0)));
			// Placed at (1, 2), the L covers (1, 2), which the 2x3 rectangle also covers.
			Assert.True(rect.Intersects(ell, new IntVec2(1, 2)));
			Assert.False(ell.Intersects(Shape.tile, new IntVec2(1, 0)));
			Assert.True(ell.Intersects(Shape.tile, new IntVec2(1, 1)));
			Assert.True(ell.Intersects(new IntRect(new IntVec2(1, 1), new IntVec2(3, 3))));
			// The exclusive rectangle covers only (1, −1) and (1, 0), and neither is in the shape.
			Assert.False(ell.Intersects(new IntRect(new IntVec2(1, -1), new IntVec2(2, 1))));
			Assert.Equal(6, rect.Enumerate().Count());

			// An 8x8 shape uses all 64 bits of the mask, top bit included.
			var full = Shape.Rectangle(8, 8);
			Assert.True(full.Contains(new IntVec2(0, 0)));
			Assert.True(full.Contains(new IntVec2(7, 7)));
			Assert.Equal(64, full.Enumerate().Count());
		}

		[Fact]
		public void GameConfigHelper_FindsAndClassifies()
		{
			Assert.Equal("goblin", Config.FindMonster("goblin").id);
			Assert.Null(Config.FindItem("none"));
			Assert.True(Config.FindItem("bow").IsRangedWeapon());
			Assert.True(Config.FindItem("greatsword").IsTwoHandedWeapon());
			Assert.True(Config.FindItem("greatsword").IsMeleeWeapon());
			Assert.False(Config.FindItem("shield").IsMeleeWeapon());
			Assert.True(Config.FindItem("shield").IsShield());
			Assert.True(Config.FindItem("unarmed_fist").IsUnarmedWeapon());
			Assert.True(Config.FindItem("potion_health").IsHealthPotion());
			Assert.True(Config.FindItem("firebomb").IsUsedByThrowing());
			Assert.True(Config.FindItem("shield").IsItemEquippable());
			// The dagger has class weapon rather than slot, and the test expects it not to be
			// equippable.
			Assert.False(Config.FindItem("dagger").IsItemEquippable());
			Assert.True(Config.FindItem("scroll_heal").CanBeUsedByDraggingToUseItemAreaFromInventory());
			Assert.False(Config.FindItem("magic_bolt").CanBeUsedByDraggingToUseItemAreaFromStage());
		}
	}
}

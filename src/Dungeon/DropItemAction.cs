/*
 * Turns a request to drop or throw an equipped item at a tile into one of several outcomes.
 * CanDropItem is a static pre-check of the tile rules. Perform repeats those checks, then either
 * hands off to another action (returning a torch to an empty holder, area use, use on an actor or
 * on oneself) or places a new Item on the stage and empties the bag slot. When an actor stands on
 * the tile, that actor may pick up ammo, and a thrower hitting someone else may resolve an attack
 * through CalcThrowAttack. Every outcome is reported by appending to the caller's event list.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Reflection;
using EpicQuest.Messages;
using TorvaRio.Debug;
using TorvaRio.Math;

namespace EpicQuest.Dungeon
{
	public class DropItemAction : ActionBase
	{
		private static ILogger _log;
		private static ILogger log
		{
			// Builds the logger on first access, named after the declaring type, and caches it in
			// _log.
			get { return _log ?? (_log = Dbg.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType.Name)); }
		}

		public override int EnergyCost {
			// Drops and throws both cost the configured throw energy.
			get { return Stage.GameConfig.Ivariables.energy_cost_throw_item; }
		}

		/// <summary>
		/// Only stores the request; nothing is checked until Perform runs.
		/// </summary>
		public DropItemAction(ItemBagType itemBag, int slotIndex, IntVec2 tgtPos)
		{
			this.itemBag = itemBag;
			this.slotIndex = slotIndex;
			this.tgtPos = tgtPos;
		}

		/// <summary>
		/// A tile qualifies if it is walkable, or if a burning torch is aimed at an empty torch
		/// holder whose facing neighbour the actor can see. Either way the tile itself must be
		/// visible.
		/// </summary>
		public static bool CanDropItem(Stage stage, Actor actor, IItemConfig itemCfg, IntVec2 tgtPos) {
			// The neighbour is found by mapping the empty holder to its lit variant, taking that
			// variant's direction and adding it to tgtPos.
			var canUseTorchTile = GameConfigHelper.IsBurningTorch(itemCfg) && Tile.IsEmptyTorch(stage.Map.Get(tgtPos)) && stage.CanSee(actor, tgtPos + Tile.TorchTileToDirection(Tile.EmptyTorchTileToTorch(stage.Map.Get(tgtPos))).ToIntVec2());
			if (!Tile.IsWalkable(stage.Map.Get(tgtPos)) && !canUseTorchTile) {
				return false;
			}

			// can't point outside the view
			if (!stage.CanSee(actor, tgtPos)) {
				return false;
			}
			return true;
		}

		public override ActionResult Perform(List<EventBase> events)
		{
			// The item in the slot is dereferenced throughout Perform, so the slot must hold an
			// item.
			var equippedItem = Actor.ItemBags[itemBag].Get(slotIndex);

			// The same torch holder rule as CanDropItem: IsBurningTorch is the torch speciality.
			var canUseTorchTile = equippedItem.Config.speciality == ItemSpeciality.torch && Tile.IsEmptyTorch(Stage.Map.Get(tgtPos)) && Stage.CanSee(Actor, tgtPos + Tile.TorchTileToDirection(Tile.EmptyTorchTileToTorch(Stage.Map.Get(tgtPos))).ToIntVec2());
			if (!Tile.IsWalkable(Stage.Map.Get(tgtPos)) && !canUseTorchTile) {
				return Fail();
			}

			if(!Stage.CanSee(Actor, tgtPos)) {
				return Fail();
			}

			// Torch holders take precedence over all later handling, even when the tile is also
			// walkable.
			if (canUseTorchTile) {
				return Alternative(new ReturnTorchAction(itemBag, slotIndex, tgtPos));
			}

			// The order of these checks fixes precedence: torch holder, area use by throwing, use
			// on an actor, self-use of magic, and only then a plain throw.
			if (GameConfigHelper.IsUsedByThrowing(equippedItem.Config)) {
				return Alternative(new UseItemOnAreaAction(itemBag, slotIndex, equippedItem, tgtPos));
			}

			// are we targeting an actor that accepts this item?
			var target = Stage.GetActorAt(tgtPos);
			// An occupied tile with a non-actor item falls through to a plain throw, and target is
			// kept for the pickup and attack steps.
			if (target != null && equippedItem.Config.target == ItemTarget.actor)
			{
				return Alternative(new UseItemOnActorAction(itemBag, slotIndex, equippedItem, target));
			}

			// a self-targeted magic item aimed at oneself is used on oneself
			if (equippedItem.Config.itemclass == ItemClass.magic && equippedItem.Config.target == ItemTarget.self && tgtPos == Actor.Position)
			{
				return Alternative(new UseItemOnActorAction(itemBag, slotIndex, equippedItem, Actor));
			}

			// throw the item (action fails if we throw magic potions)
			if (equippedItem.Config.itemclass == ItemClass.magic)
			{
				return Fail();
			}

			// remove reload from ranged weapon
			var itemAmmo = 0;
			// Ammo leaves with the weapon only if this is the actor's sole ranged weapon. Example:
			// one bow and RangedAmmo 12 gives the dropped item 12 ammo, and RangedAmmo becomes 0.
			if (GameConfigHelper.IsRangedWeapon(equippedItem.Config) && Actor.GetRangedWeaponCount() <= 1)
			{
				itemAmmo = Actor.RangedAmmo;
				Actor.RangedAmmo = 0;
			}

			// drop item to stage
			var item = new Item(Stage.GameConfig.Ivariables, GameConfigHelper.FindItem(Stage.GameConfig, equippedItem.Id), Stage.GetNextItemId(), tgtPos, itemAmmo, 0, null, equippedItem.Ticks);
			Stage.AddItem(item);

			// remove item from actor
			Actor.ItemBags[itemBag].Delete (slotIndex);

			// create event
			events.Add(new StageActorDroppedItemEvent
			{
				actor = Actor,
				itemBag = itemBag, 
				slotIndex = slotIndex, 
				item = item,
				reason = target != null ? StageActorDroppedItemEvent.Reason.Thrown : StageActorDroppedItemEvent.Reason.ThrownToEmpty
			});

			// Set only when the thrower is also the target. It is passed to the found-items event
			// below.
			bool didPickUpAmmo = false;			
			if (target != null)
			{
				// attempt to pick up ammo
				var weapon = target.GetRangedWeapon();
				if (weapon != null)
				{
					// A pickup event is raised only when a positive amount is returned.
					var pickedUpAmmo = Stage.PickUpSuitableAmmo(target);
					if (pickedUpAmmo > 0)
					{
						if (Actor.Id == target.Id)
						{
							didPickUpAmmo = true;
						}
						events.Add(
							new StageActorPickedUpAmmoEvent
							{
								actor = target,
								weaponId = weapon.Id,
								amount = pickedUpAmmo,
								ammoType = weapon.Config.ammo_type
							}
						);
					}
				}

				// Attack
				if (Actor.Id != target.Id)
				{
					// Non-shield weapons deal config damage times weapon_throw_damage_multiplier,
					// rounded. Example: 7 × 1.5 = 10.5, and Math.Round gives 10 because it rounds
					// halves to even. Shields, and items that are neither weapons nor
					// self-targeted, cause no attack.
					if (GameConfigHelper.IsWeaponOrShield(equippedItem.Config) && GameConfigHelper.IsShield(equippedItem.Config) == false) // weapon
					{
						var weaponDamage = (int)Math.Round(equippedItem.Config.damage * Stage.GameConfig.Ivariables.weapon_throw_damage_multiplier);
						CalcThrowAttack(target, weaponDamage, equippedItem, Stage, events);
					}
					else if (equippedItem.Config.itemclass != ItemClass.magic && equippedItem.Config.target == ItemTarget.self) // potion and others
					{
						// Non-magic self-targeted items always add at least 1 damage.
						CalcThrowAttack(target, Math.Max(1, equippedItem.Config.damage), equippedItem, Stage, events);
					}
				}
			}

			// did we get new items to ground?
			if (Actor.Shape.Contains(tgtPos - Actor.Position))
			{
				// Runs only when tgtPos falls inside the actor's own shape, the only case where
				// the drop lands under the actor.
				var pickableItems = Stage.GetItemsAtShape(Actor.Position, Actor.Shape, it => GameConfigHelper.IsItemEquippable(it.Config)).ToArray();
				if (pickableItems.Length > 0)
				{
					events.Add(new StageActorFoundItemsEvent
					{
						actor = Actor,
						pickableItems = pickableItems,
						didPickUpAmmo = didPickUpAmmo
					});
				}
			}

			// rethink light
			if (GameConfigHelper.IsBurningTorch(equippedItem.Config))
			{
				// Lighting is recomputed because a burning torch has left the actor.
				Stage.Lighting.Refresh();
			}

			return Success();
		}

		/// <summary>
		/// Resolves one thrown attack in two rolls: a hit roll (accuracy against evasion) and then
		/// a block roll (attack against armor). It applies the damage, turns the attacker toward
		/// the target, and appends throw, speech and death events.
		/// </summary>
		private void CalcThrowAttack(Actor target, int itemDamage, EquippedItem equippedItem, Stage stage, List<EventBase> events)
		{
			// calculate if we get a hit or not
			var attackerAbilities = new Abilities(Stage.GameConfig, Actor);
			var accuracy = attackerAbilities.CalcAccuracy();
			var targetAbilities = new Abilities(Stage.GameConfig, target);
			// A frozen target has no evasion.
			var evasion = !target.IsFrozen() ? targetAbilities.CalcEvasion() : 0;
			var armor = targetAbilities.CalcArmor();

			var attack = Actor.CalcTotalStrength() + itemDamage;
			if (Actor.Skill == HeroSkill.ranged) {
				accuracy += Stage.GameConfig.Ivariables.skill_ranged_bonus_accuracy;
				attack += Stage.GameConfig.Ivariables.skill_ranged_bonus_hurt;
			}
			var isRevivalRage = Actor.AnyBuff(buff => {
				return buff.RevivalRage;
			});
			if (isRevivalRage) {
				// Revival rage scales the attack, always hits and skips the block roll.
				attack = (int)Math.Round((attack * Stage.GameConfig.Ivariables.revival_rage_damage_multiplier) + Stage.GameConfig.Ivariables.revival_rage_damage_addition);
			}

			// Logistic curve. If accuracy equals evasion the chance is 0.5. Accuracy 15 against
			// evasion 10 gives 1/(1+e^-2) ≈ 0.88.
			var hitChance = 1f / (1f + Math.Exp(-4.0 * (accuracy - evasion) / Math.Max(1, evasion)));
			// The random draw is skipped under revival rage, which changes how many numbers are
			// consumed from Rnd.
			var didHit = isRevivalRage || stage.Rnd.NextDouble() <= hitChance;
			var damage = 0; // leave at zero if we missed, will be set at below if didHit is true

			if (didHit) {
				// Attack 10 against armor 6 gives 1 − 1/(1+e^-2) ≈ 0.12. Equal values give 0.5.
				var blockChance = 1.0 - (1f / (1f + Math.Exp(-0.5 * (attack - armor))));
				// A target under revival rage always blocks.
				var didBlock = target.AnyBuff(buff => { 
					return buff.RevivalRage; 
				}) || (!isRevivalRage && Stage.Rnd.NextDouble() <= blockChance);
	
				if (!didBlock) {
					var randomPct = !Actor.IsHero ? Stage.GameConfig.Ivariables.monster_attack_damage_random_pct : Stage.GameConfig.Ivariables.hero_attack_damage_random_pct;
					// The roll is spread around attack by a percentage that depends on whether the
					// attacker is a hero, then armor is subtracted. Any unblocked hit deals at
					// least 1.
					damage = Math.Max(1, Stage.Rnd.NormalIntWithMaxDevPct(attack, randomPct) - armor);
				}
			}

			// consume HP if we hit
			if (damage > 0) {
				ActionBase.ConsumeHP(target, damage, events);
			}

			// orient attacker
			if (target.Position.x < Actor.Position.x) {
				Actor.Heading = Direction.W;
			} else if (target.Position.x > Actor.Position.x) {
				Actor.Heading = Direction.E;
			}

			// A hit that was blocked leaves damage at 0 and is reported as
			// hit_weapon_pow_lt_target_armor.
			var result = didHit ? (damage != 0 ? AttackResult.hit : AttackResult.hit_weapon_pow_lt_target_armor) : AttackResult.missed;

			events.Add(new StageActorThrewItemEvent() {
				actor = Actor,
				target = target,
				result = result, 
				damage = damage,
				item = equippedItem
			});

			if (!Actor.IsHero && target.IsHero) {
				events.Add(new StageActorSpeechEvent() {
					actor = Actor,
					speechEvent = StageActorSpeechEvent.Event.MonsterAttackHero
				});
			}

			if (Actor.IsHero && !target.IsHero && damage > 0) {
				events.Add(new StageActorSpeechEvent() {
					actor = target,
					speechEvent = StageActorSpeechEvent.Event.MonsterHurtByHero
				});
			}

			// check if died
			if (target.HP <= 0) {
				OnActorDeath(Stage, target, Actor, events, null, ActorDeathType.ThrownItem);
			}
		}

		private ItemBagType itemBag;
		private int slotIndex;
		private IntVec2 tgtPos;
	}
}

/*
 * Carries out a ranged attack. CanShoot is a check with no side effects, and Perform repeats the
 * same checks rather than relying on CanShoot having been called. Perform then fires every ranged
 * weapon that reaches the target, one ammo each, adding each weapon's damage to the shooter's
 * strength. It rolls hit and block against the target, applies damage and poison, adds events, and
 * finally handles the target's death. Reach is each weapon's range plus half the shooter's
 * accuracy, compared with the Manhattan distance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaRio.Math;
using TorvaRio.Debug;
using EpicQuest.Messages;

namespace EpicQuest.Dungeon
{
    public class ShootAction : ActionBase
    {
        static ILogger _log;
        static ILogger log { get { return _log ?? (_log = Dbg.GetLogger (System.Reflection.MethodBase.GetCurrentMethod ().DeclaringType.Name)); } }

        private IntVec2 tgtPos;

        public ShootAction(IntVec2 tgtPos)
        {
            this.tgtPos = tgtPos;
        }

        public static bool CanShoot(Stage stage, Actor actor, IntVec2 tgtPos)
        {
            // Manhattan distance: a shooter at (2,3) and a target at (5,1) are 3+2=5 apart.
            int dist = Math.Abs(tgtPos.x - actor.Position.x) + Math.Abs(tgtPos.y - actor.Position.y);

            int accuracy = new Abilities(stage.GameConfig, actor).CalcAccuracy();
            if (actor.Skill == HeroSkill.ranged)
            {
                accuracy += stage.GameConfig.Ivariables.skill_ranged_bonus_accuracy;
            }

            // Integer halving: accuracy 7 gives 3, so a weapon with range 2 reaches distance 5 but
            // not 6.
            int effectiveRange = accuracy / 2;

            if (!stage.CanSee(actor, tgtPos))
                return false;

            if (actor.RangedAmmo <= 0)
                return false;

            // Returns true as soon as any one ranged weapon reaches the target.
            foreach (EquippedItem weapon in actor.Weapons.Items)
            {
                if (!weapon.Config.IsRangedWeapon())
                    continue;
                if (weapon.Config.range + effectiveRange < dist)
                    continue;
                return true;
            }

            return false;
        }

        public override int EnergyCost { get { return Stage.GameConfig.Ivariables.energy_cost_ranged_attack; } }

        public override ActionResult Perform(List<EventBase> events)
        {
            if (!Stage.CanSee(Actor, tgtPos))
                return Fail();

            if (Actor.RangedAmmo <= 0)
                return Fail();

            int dist = Math.Abs(tgtPos.x - Actor.Position.x) + Math.Abs(tgtPos.y - Actor.Position.y);

            int accuracy = new Abilities(Stage.GameConfig, Actor).CalcAccuracy();
            if (Actor.Skill == HeroSkill.ranged)
            {
                accuracy += Stage.GameConfig.Ivariables.skill_ranged_bonus_accuracy;
            }

            int effectiveRange = accuracy / 2;
            int numWeapons = 0;
            string rangedWeaponId = null;
            // These defaults are never reported: both events come after the numWeapons check, so
            // at least one weapon has overwritten them by then, and the last weapon that fired
            // wins.
            AmmoType ammoType = AmmoType.ammo1;

            int strength = Actor.CalcTotalStrength();
            if (Actor.Skill == HeroSkill.ranged)
            {
                strength += Stage.GameConfig.Ivariables.skill_ranged_bonus_hurt;
            }
            bool isRevivalRage = Actor.AnyBuff(buff => buff.RevivalRage);
            if (isRevivalRage)
            {
                // The multiplier applies before weapon damage is added below, so it does not scale
                // weapon damage. For example, strength 10 with ×1.5 +2 gives 17.
                strength = (int)(Math.Round(strength * Stage.GameConfig.Ivariables.revival_rage_damage_multiplier + Stage.GameConfig.Ivariables.revival_rage_damage_addition));
            }
            int poisonDuration = 0;
            foreach (EquippedItem weapon in Actor.Weapons.Items)
            {
                // Each weapon that fires costs one ammo, so with 1 ammo and two weapons in reach
                // only the first one fires.
                if (Actor.RangedAmmo <= 0)
                {
                    break;
                }

                if (!weapon.Config.IsRangedWeapon())
                    continue;
                if (weapon.Config.range + effectiveRange < dist)
                    continue;

                Actor.RangedAmmo--;

                strength += weapon.Config.damage;
                // Only the longest poison duration among the weapons that fired is kept.
                if (weapon.Config.speciality == ItemSpeciality.poison && weapon.Config.duration > poisonDuration)
                    poisonDuration = weapon.Config.duration;

                rangedWeaponId = weapon.Config.id;
                ammoType = weapon.Config.ammo_type;
                ++numWeapons;
            }

            // The range filters run before the ammo decrement, so when no weapon is in reach, no
            // ammo is spent.
            if (numWeapons < 1)
                return Fail();

            // Only a horizontal difference changes the heading; a target in the same column leaves
            // it unchanged.
            if (tgtPos.x < Actor.Position.x)
                Actor.Heading = Direction.W;
            else if (tgtPos.x > Actor.Position.x)
                Actor.Heading = Direction.E;

            Actor target = Stage.GetActorAt(tgtPos);
            // Shooting an empty cell still succeeds and still uses up the ammo.
            if (target == null)
            {
                events.Add(new StageActorShotEmptySpaceEvent {
                    actor = Actor,
                    tgtPos = tgtPos,
                    numWeapons = numWeapons,
                    rangedWeaponId = rangedWeaponId,
                    ammoType = ammoType
                });
                return Success();
            }

            Abilities targetAbilities = new Abilities(Stage.GameConfig, target);
            int evasion = target.IsFrozen() ? 1 : targetAbilities.CalcEvasion ();
            int armor = targetAbilities.CalcArmor();

            // A logistic curve in accuracy minus evasion, scaled by evasion: equal values give
            // 0.5, and accuracy 10 against evasion 5 gives about 0.98. Max(1, …) keeps the divisor
            // positive when evasion is 0 or less.
            double hitProbability = 1.0 / (1.0 + Math.Exp(-4.0 * (accuracy - evasion) / Math.Max(1, evasion)));
            // A raging shooter always hits, with no roll.
            bool isHit = isRevivalRage || Stage.Rnd.NextDouble() <= hitProbability;
            int damage = 0;
            if (isHit)
            {
                // blockProbability falls as strength exceeds armor. A block leaves damage at 0, so
                // the result is reported as hit_weapon_pow_lt_target_armor. A raging target always
                // blocks, while a raging shooter never rolls for it.
                double blockProbability = 1.0 - 1.0 / (1.0 + Math.Exp(-0.5 * (strength - armor)));
                bool isBlocked = target.AnyBuff(buff => buff.RevivalRage) || !isRevivalRage && Stage.Rnd.NextDouble() <= blockProbability;
                if (!isBlocked)
                {
                    var randomPct = !Actor.IsHero ? Stage.GameConfig.Ivariables.monster_attack_damage_random_pct : Stage.GameConfig.Ivariables.hero_attack_damage_random_pct;
                    // Strength is randomized around itself within the configured percentage, then
                    // armor is subtracted; an unblocked hit always deals at least 1.
                    damage = Math.Max(1, Stage.Rnd.NormalIntWithMaxDevPct(strength, randomPct) - armor);
                }
            }
            if (damage > 0)
            {
                ConsumeHP(target, damage, events);
                // Poison is applied only when damage was dealt.
                if (poisonDuration > 0)
                    AddBuff(target, new Buff(poisonDuration), events);
            }

            AttackResult result = isHit ? (damage > 0 ? AttackResult.hit : AttackResult.hit_weapon_pow_lt_target_armor) : AttackResult.missed;
            events.Add(new StageActorShotEvent {
                actor = Actor,
                target = target,
                result = result,
                damage = damage,
                numWeapons = numWeapons,
                rangedWeaponId = rangedWeaponId,
                ammoType = ammoType
            });

            // The monster-attacks-hero line is added even on a miss or a block, while the
            // hero-hurts-monster line needs real damage.
            if (!Actor.IsHero && target.IsHero)
            {
                events.Add(new StageActorSpeechEvent() {
			        actor = Actor,
		            speechEvent = StageActorSpeechEvent.Event.MonsterAttackHero
		        });
            }
            else if (Actor.IsHero && !target.IsHero && damage > 0)
            {
                events.Add(new StageActorSpeechEvent() {
			        actor = target,
		            speechEvent = StageActorSpeechEvent.Event.MonsterHurtByHero
		        });
            }

            // Death is handled last, after the shot and speech events have been added.
            if (target.HP <= 0)
                OnActorDeath (Stage, target, Actor, events, null, ActorDeathType.RangedAttack);
            return Success();
        }
    }
} // end namespace EpicQuest.Dungeon

/*
 * Holds a monster's AI memory as public mutable fields: action state, remembered positions, tick
 * counters, target and item ids, loot ids, player and tombstone data, and generation info. Restore
 * builds a fresh instance from any ISerializableMonsterState, turning serialized positions into
 * IntVec2 and integers into Direction. The explicit interface members do the reverse, exposing the
 * fields as serializable positions and ints so the same state can be written out again. A directly
 * constructed instance starts with positions at zero and most tick counters at 9999.
 */
using System.Collections.Generic;
using EpicQuest.Messages;
using TorvaRio.Math;

namespace EpicQuest.Dungeon
{
	public class MonsterState : ISerializableMonsterState
	{
		/// <summary>
		/// Fills each field of a new state from src. The only position checked for null is
		/// IAttackBlindTargetPosition; the other positions are read directly, so src must supply
		/// them.
		/// </summary>
		public static MonsterState Restore(IGameConfig gameConfig, ISerializableMonsterState src) {
			var state = new MonsterState();

			state.ActionState = src.ActionState;
			state.LastHeroSeenPosition = new IntVec2(src.ILastHeroSeenPosition.X, src.ILastHeroSeenPosition.Y);
			state.TicksSinceLastSeenHero = src.TicksSinceLastSeenHero;
			state.LastAttackedByActorId = src.LastAttackedByActorId;
			state.TicksSinceUnderAttack = src.TicksSinceUnderAttack;
			state.TicksSinceUnderAttackFromHero = src.TicksSinceUnderAttackFromHero;
			state.AttackTargetActorId = src.AttackTargetActorId;
			state.AttackTargetLastSeenPosition = new IntVec2(src.IAttackTargetLastSeenPosition.X, src.IAttackTargetLastSeenPosition.Y);
			state.FleeTargetActorId = src.FleeTargetActorId;
			state.FleeTargetItemId = src.FleeTargetItemId;
			state.FleePosition = new IntVec2(src.IFleePosition.X, src.IFleePosition.Y);
			state.TicksSinceActionStateChanged = src.TicksSinceActionStateChanged;
			state.TicksSincePerformedAttack = src.TicksSincePerformedAttack;
			state.KeepStateTicks = src.KeepStateTicks;
			state.RoamTarget = new IntVec2(src.IRoamTarget.X, src.IRoamTarget.Y);
			// The stored int is cast to Direction without any range check.
			state.RoamTankDir = (Direction) src.RoamTankDir;
			state.PickUpTargetItemId = src.PickUpTargetItemId;
			state.TicksSinceRanOutOfAmmo = src.TicksSinceRanOutOfAmmo;
			// Restore builds its own list and copies the ids in, so the result does not share a
			// list with src.
			state.LootItems = new List<string>();
			state.PlayerInfo = src.IPlayerInfo;
			state.TombstoneData = src.ITombstoneData;
			foreach (var itemId in src.ILootItems) {
				state.LootItems.Add(itemId);
			}
			state.AttackBlindTargetDir = (Direction) src.AttackBlindTargetDir;
			// A null position becomes IntVec2.zero, the same value a new instance starts with.
			state.AttackBlindTargetPosition = src.IAttackBlindTargetPosition == null ? IntVec2.zero : new IntVec2(src.IAttackBlindTargetPosition.X, src.IAttackBlindTargetPosition.Y);
			state.LastAttackedFromPosition = new IntVec2(src.ILastAttackedFromPosition.X, src.ILastAttackedFromPosition.Y);
			state.AttackBlindDidTargetActor = src.AttackBlindDidTargetActor;
			state.TicksSinceLastGeneration = src.TicksSinceLastGeneration;
			state.GeneratedBy = src.GeneratedBy;
			return state;
		}

		/// <summary>
		/// Positions start at IntVec2.zero until set or restored.
		/// </summary>
		public IntVec2 LastHeroSeenPosition = IntVec2.zero;

		/// <summary>
		/// When the state is created directly, these tick counters start at 9999.
		/// TicksSinceActionStateChanged, KeepStateTicks and TicksSinceLastGeneration start at 0
		/// instead.
		/// </summary>
		public int TicksSinceLastSeenHero = 9999;

		public int TicksSinceUnderAttack = 9999;

		public IntVec2 LastAttackedFromPosition = IntVec2.zero;

		public int TicksSinceUnderAttackFromHero = 9999;

		public IntVec2 AttackTargetLastSeenPosition = IntVec2.zero;

		public IntVec2 FleePosition = IntVec2.zero;

		public int TicksSincePerformedAttack = 9999;

		public IntVec2 RoamTarget = IntVec2.zero;

		public int TicksSinceRanOutOfAmmo = 9999;

		public List<string> LootItems = new List<string>();

		/// <summary>
		/// Each position getter converts the IntVec2 field with an explicit cast to
		/// SerializablePosition.
		/// </summary>
		ISerializablePosition ISerializableMonsterState.ILastHeroSeenPosition { get { return (SerializablePosition) LastHeroSeenPosition; } }
		int ISerializableMonsterState.TicksSinceLastSeenHero { get { return TicksSinceLastSeenHero; } }
		ISerializablePosition ISerializableMonsterState.ILastAttackedFromPosition { get { return (SerializablePosition) LastAttackedFromPosition; } }
		int ISerializableMonsterState.TicksSinceUnderAttack { get { return TicksSinceUnderAttack; } }
		int ISerializableMonsterState.TicksSinceUnderAttackFromHero { get { return TicksSinceUnderAttackFromHero; } }
		ISerializablePosition ISerializableMonsterState.IAttackTargetLastSeenPosition { get { return (SerializablePosition) AttackTargetLastSeenPosition; } }
		ISerializablePosition ISerializableMonsterState.IFleePosition { get { return (SerializablePosition) FleePosition; } }
		int ISerializableMonsterState.TicksSincePerformedAttack { get { return TicksSincePerformedAttack; } }
		ISerializablePosition ISerializableMonsterState.IRoamTarget { get { return (SerializablePosition) RoamTarget; } }
		int ISerializableMonsterState.TicksSinceRanOutOfAmmo { get { return TicksSinceRanOutOfAmmo; } }
		/// <summary>
		/// Returns the live list itself, so a reader sees any later changes to LootItems.
		/// </summary>
		IEnumerable<string> ISerializableMonsterState.ILootItems { get { return LootItems; } }

		public MonsterActionState ActionState;
		MonsterActionState ISerializableMonsterState.ActionState { get { return ActionState; } }

		public string LastAttackedByActorId;
		string ISerializableMonsterState.LastAttackedByActorId { get { return LastAttackedByActorId; } }
		public string AttackTargetActorId;
		string ISerializableMonsterState.AttackTargetActorId { get { return AttackTargetActorId; } }
		public string FleeTargetActorId;
		string ISerializableMonsterState.FleeTargetActorId { get { return FleeTargetActorId; } }
		public string FleeTargetItemId;
		string ISerializableMonsterState.FleeTargetItemId { get { return FleeTargetItemId; } }
		public int TicksSinceActionStateChanged;
		int ISerializableMonsterState.TicksSinceActionStateChanged { get { return TicksSinceActionStateChanged; } }
		public int KeepStateTicks;
		int ISerializableMonsterState.KeepStateTicks { get { return KeepStateTicks; } }
		public Direction RoamTankDir;
		/// <summary>
		/// Direction is exposed as its int value, the form Restore casts back.
		/// </summary>
		int ISerializableMonsterState.RoamTankDir { get { return (int) RoamTankDir; } }
		public string PickUpTargetItemId;
		string ISerializableMonsterState.PickUpTargetItemId { get { return PickUpTargetItemId; } }
		public IPublicPlayerInfo PlayerInfo;
		IPublicPlayerInfo ISerializableMonsterState.IPlayerInfo { get { return PlayerInfo; } }
		public ITombstoneData TombstoneData;
		ITombstoneData ISerializableMonsterState.ITombstoneData { get { return TombstoneData; } }
		public Direction AttackBlindTargetDir;
		/// <summary>
		/// The zero default matches Restore's fallback for a missing blind-target position.
		/// </summary>
		public IntVec2 AttackBlindTargetPosition = IntVec2.zero;
		public bool AttackBlindDidTargetActor = false;
		int ISerializableMonsterState.AttackBlindTargetDir {  get { return (int) AttackBlindTargetDir;  } }
		ISerializablePosition ISerializableMonsterState.IAttackBlindTargetPosition { get { return (SerializablePosition) AttackBlindTargetPosition; } }
		bool ISerializableMonsterState.AttackBlindDidTargetActor { get { return AttackBlindDidTargetActor; } }
		public int TicksSinceLastGeneration;
		int ISerializableMonsterState.TicksSinceLastGeneration { get { return TicksSinceLastGeneration; } }
		public string GeneratedBy;
		string ISerializableMonsterState.GeneratedBy { get { return GeneratedBy; } }
		
	}
}

/*
 * Describes the saved form of the game state through read-only interfaces. It refers to actors and
 * items by string id and to positions as ISerializablePosition. SerializablePosition turns an
 * IntVec2 into a storable object.
 */
using System.Collections.Generic;
using TorvaRio.Math;

namespace EpicQuest.Messages
{
	public interface ISerializablePosition
	{
		int X { get; }
		int Y { get; }
	}

	public class SerializablePosition : ISerializablePosition
	{
		public int X { get; set; }
		public int Y { get; set; }

		/// <summary>
		/// The cast is explicit, and it copies x and y into a new object, so later changes to the
		/// vector do not reach it.
		/// </summary>
		public static explicit operator SerializablePosition(IntVec2 v)
		{
			return new SerializablePosition { X = v.x, Y = v.y };
		}
	}

	/// <summary>
	/// An empty marker interface; ITombstoneData below is the same, and Apply passes null for it.
	/// </summary>
	public interface IPublicPlayerInfo
	{
	}

	public interface ITombstoneData
	{
	}

	public interface ISerializableEquippedItem
	{
		string Id { get; }
		int Ticks { get; }
	}

	public interface ISerializableShape
	{
		int Width { get; }
		int Height { get; }
		/// <summary>
		/// The tests place cell (x, y) at bit y * Width + x, low bit first, so a 64-bit long is
		/// enough for an 8x8 shape.
		/// </summary>
		long Mask { get; }
	}

	public interface ISerializableMonsterState
	{
		MonsterActionState ActionState { get; }
		ISerializablePosition ILastHeroSeenPosition { get; }
		int TicksSinceLastSeenHero { get; }
		ISerializablePosition ILastAttackedFromPosition { get; }
		string LastAttackedByActorId { get; }
		int TicksSinceUnderAttack { get; }
		int TicksSinceUnderAttackFromHero { get; }
		string AttackTargetActorId { get; }
		ISerializablePosition IAttackTargetLastSeenPosition { get; }
		string FleeTargetActorId { get; }
		string FleeTargetItemId { get; }
		ISerializablePosition IFleePosition { get; }
		int TicksSinceActionStateChanged { get; }
		int TicksSincePerformedAttack { get; }
		int KeepStateTicks { get; }
		ISerializablePosition IRoamTarget { get; }
		int RoamTankDir { get; }
		string PickUpTargetItemId { get; }
		int TicksSinceRanOutOfAmmo { get; }
		IEnumerable<string> ILootItems { get; }
		IPublicPlayerInfo IPlayerInfo { get; }
		ITombstoneData ITombstoneData { get; }
		int AttackBlindTargetDir { get; }
		ISerializablePosition IAttackBlindTargetPosition { get; }
		bool AttackBlindDidTargetActor { get; }
		int TicksSinceLastGeneration { get; }
		string GeneratedBy { get; }
	}
}

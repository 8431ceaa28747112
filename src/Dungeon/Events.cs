/*
 * Holds the plain data records that actions append to the list passed to Stage.PerformAction, for
 * the host to read after the call. They have public fields and no behaviour.
 * ActionBase.OnActorDeath is the code shown creating StageActorDiedEvent.
 */
using EpicQuest.Messages;
using TorvaRio.Math;

namespace EpicQuest.Dungeon
{
	/// <summary>
	/// What an action reports to the host, which shows it.
	/// </summary>
	public abstract class EventBase
	{
	}

	public class StageActorDroppedItemEvent : EventBase
	{
		/// <summary>
		/// The tests expect Thrown when a weapon lands on an actor, ThrownToEmpty for a drop on
		/// bare floor, and Replace for items pushed out of slots by a pickup.
		/// </summary>
		public enum Reason { Thrown, ThrownToEmpty, Replace }

		public Actor actor;
		public ItemBagType itemBag;
		public int slotIndex;
		public Item item;
		public Reason reason;
	}

	public class StageActorPickedUpAmmoEvent : EventBase
	{
		public Actor actor;
		public string weaponId;
		public int amount;
		public AmmoType ammoType;
	}

	public class StageActorFoundItemsEvent : EventBase
	{
		public Actor actor;
		public Item[] pickableItems;
		public bool didPickUpAmmo;
	}

	public class StageActorThrewItemEvent : EventBase
	{
		public Actor actor;
		public Actor target;
		public AttackResult result;
		public int damage;
		public EquippedItem item;
	}

	public class StageActorSpeechEvent : EventBase
	{
		public enum Event { MonsterAttackHero, MonsterHurtByHero }

		public Actor actor;
		public Event speechEvent;
	}

	public class StageActorShotEmptySpaceEvent : EventBase
	{
		public Actor actor;
		public IntVec2 tgtPos;
		public int numWeapons;
		public string rangedWeaponId;
		public AmmoType ammoType;
	}

	public class StageActorShotEvent : EventBase
	{
		public Actor actor;
		public Actor target;
		public AttackResult result;
		public int damage;
		public int numWeapons;
		public string rangedWeaponId;
		public AmmoType ammoType;
	}

	public class StageActorPickedUpItemEvent : EventBase
	{
		public Actor actor;
		public Item item;
		public Item[] pickableItems;
		public Item[] replacedItems;
	}

	public class StageActorDiedEvent : EventBase
	{
		public Actor actor;
		public Actor killer;
		public ActorDeathType deathType;
		/// <summary>
		/// UseItemOnActorAction.Apply passes null here.
		/// </summary>
		public ITombstoneData tombstone;
	}
}

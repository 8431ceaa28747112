using System;
using System.Collections.Generic;
using System.Linq;
using EpicQuest.Messages;
using TorvaRio.Math;

namespace EpicQuest.Dungeon
{
	public enum ItemBagType { Weapons, Clothing, Items }

	/// <summary>
	/// A hero or a monster on the stage. Its shape's top-left cell stands at Position.
	/// </summary>
	public class Actor
	{
		public Actor(string id, bool isHero, IntVec2 position, Shape shape)
		{
			this.Id = id;
			this.IsHero = isHero;
			this.Position = position;
			this.Shape = shape;
		}

		public string Id { get; private set; }
		public bool IsHero { get; private set; }
		public IntVec2 Position { get; set; }
		public Shape Shape { get; set; }
		public Direction Heading { get; set; }
		public int HP { get; set; }
		public HeroSkill Skill { get; set; }
		public int RangedAmmo { get; set; }
		public int Energy { get; set; }
		public int BaseStrength { get; set; }
		public int BaseAccuracy { get; set; }
		public int BaseEvasion { get; set; }
		public int BaseArmor { get; set; }

		public readonly List<Buff> Buffs = new List<Buff>();

		public readonly Dictionary<ItemBagType, ItemBag> ItemBags = new Dictionary<ItemBagType, ItemBag> {
			{ ItemBagType.Weapons, new ItemBag(2) },
			{ ItemBagType.Clothing, new ItemBag(1) },
			{ ItemBagType.Items, new ItemBag(4) }
		};

		public ItemBag Weapons { get { return ItemBags[ItemBagType.Weapons]; } }

		public int GetRangedWeaponCount()
		{
			return Weapons.Items.Count(weapon => weapon.Config.IsRangedWeapon());
		}

		public EquippedItem GetRangedWeapon()
		{
			return Weapons.Items.FirstOrDefault(weapon => weapon.Config.IsRangedWeapon());
		}

		public void AddItem(EquippedItem item, ItemBagType bag, int slotIndex)
		{
			ItemBags[bag].Set(slotIndex, item);
		}

		public void AddAmmo(int amount)
		{
			RangedAmmo += amount;
		}

		public bool IsFrozen()
		{
			return AnyBuff(buff => buff.Frozen);
		}

		/// <summary>
		/// The base strength alone: callers add the damage of the weapon they use.
		/// </summary>
		public int CalcTotalStrength()
		{
			return BaseStrength;
		}

		public bool AnyBuff(Func<Buff, bool> predicate)
		{
			return Buffs.Any(predicate);
		}
	}

	/// <summary>
	/// Equipment slots, each empty or holding one item.
	/// </summary>
	public class ItemBag
	{
		private readonly EquippedItem[] slots;

		public ItemBag(int size)
		{
			slots = new EquippedItem[size];
		}

		public int Size { get { return slots.Length; } }

		public IEnumerable<EquippedItem> Items { get { return slots.Where(item => item != null); } }

		public EquippedItem Get(int slotIndex)
		{
			return slots[slotIndex];
		}

		public bool IsSlotEmpty(int slotIndex)
		{
			return slots[slotIndex] == null;
		}

		public void Set(int slotIndex, EquippedItem item)
		{
			slots[slotIndex] = item;
		}

		public void Delete(int slotIndex)
		{
			slots[slotIndex] = null;
		}
	}

	/// <summary>
	/// A buff that lasts Duration ticks: poison unless a flag says otherwise.
	/// </summary>
	public class Buff
	{
		public Buff(int duration)
		{
			this.Duration = duration;
		}

		public int Duration { get; set; }
		public bool RevivalRage { get; set; }
		public bool Frozen { get; set; }
	}

	/// <summary>
	/// An actor's fighting values, armor counting everything it has equipped.
	/// </summary>
	public class Abilities
	{
		private readonly Actor actor;

		public Abilities(IGameConfig gameConfig, Actor actor)
		{
			this.actor = actor;
		}

		public int CalcAccuracy()
		{
			return actor.BaseAccuracy;
		}

		public int CalcEvasion()
		{
			return actor.BaseEvasion;
		}

		public int CalcArmor()
		{
			return actor.BaseArmor + actor.ItemBags.Values.SelectMany(bag => bag.Items).Sum(item => item.Config.armor);
		}
	}
}

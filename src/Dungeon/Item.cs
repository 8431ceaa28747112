using EpicQuest.Messages;
using TorvaRio.Math;

namespace EpicQuest.Dungeon
{
	/// <summary>
	/// An item lying on the stage. Id is its stage id, ItemId its config id.
	/// </summary>
	public class Item
	{
		public Item(IGameVariables variables, IItemConfig config, string id, IntVec2 position, int ammo, int age, string ownerId, int ticks)
		{
			this.Variables = variables;
			this.Config = config;
			this.Id = id;
			this.Position = position;
			this.Ammo = ammo;
			this.Age = age;
			this.OwnerId = ownerId;
			this.Ticks = ticks;
		}

		public IGameVariables Variables { get; private set; }
		public IItemConfig Config { get; private set; }
		public string Id { get; private set; }
		public string ItemId { get { return Config.id; } }
		public IntVec2 Position { get; set; }
		public int Ammo { get; set; }
		public int Age { get; set; }
		public string OwnerId { get; set; }
		public int Ticks { get; set; }
	}
}

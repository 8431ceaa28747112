/*
 * Pairs an item config with a tick counter so an equipped item can be saved as only its id and
 * tick count. Restore rebuilds it by looking the config up again by id in the game config.
 */
using System.Linq;
using EpicQuest.Messages;

namespace EpicQuest.Dungeon
{
    public class EquippedItem: ISerializableEquippedItem
    {
        public EquippedItem()
        {
            this.Id = null;
        }

        public EquippedItem(IItemConfig cfg)
        {
            this.Id = cfg.id;
            this.Config = cfg;
            this.Ticks = 0;
        }

        public string Id { get; private set; }
        public int Ticks { get; set; }

        public IItemConfig Config { get; private set; }

        public static EquippedItem Restore(IGameConfig gameConfig, ISerializableEquippedItem src)
        {
            var self = new EquippedItem();
            self.Id = src.Id;
            self.Ticks = src.Ticks;
            // First throws if no item config has the saved id, so a save that names an unknown
            // item fails here instead of leaving Config null.
            self.Config = gameConfig.Iitems.First((cfg) => cfg.id == src.Id);
            return self;
        }

        #region ISerializableEquippedItem
        string ISerializableEquippedItem.Id { get { return this.Id; } }
        int ISerializableEquippedItem.Ticks { get { return this.Ticks; } }
        #endregion
    } // end class EquippedItem
} // end namespace EpicQuest.Dungeon

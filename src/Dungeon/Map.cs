using System.Collections.Generic;
using System.Linq;
using TorvaRio.Math;

namespace EpicQuest.Dungeon
{
	/// <summary>
	/// A burning torch on a wall faces the floor tile next to it. An empty holder is the same
	/// wall without its torch.
	/// </summary>
	public enum TileType { Floor, Wall, TorchN, TorchE, TorchS, TorchW, EmptyTorchN, EmptyTorchE, EmptyTorchS, EmptyTorchW }

	public static class Tile
	{
		public static bool IsWalkable(TileType tile)
		{
			return tile == TileType.Floor;
		}

		public static bool IsTorch(TileType tile)
		{
			return tile >= TileType.TorchN && tile <= TileType.TorchW;
		}

		public static bool IsEmptyTorch(TileType tile)
		{
			return tile >= TileType.EmptyTorchN && tile <= TileType.EmptyTorchW;
		}

		public static TileType EmptyTorchTileToTorch(TileType tile)
		{
			return tile - TileType.EmptyTorchN + TileType.TorchN;
		}

		public static Direction TorchTileToDirection(TileType tile)
		{
			return (Direction) (tile - TileType.TorchN);
		}
	}

	/// <summary>
	/// A grid of tiles, floor when made. Off the map reads as wall.
	/// </summary>
	public class Map
	{
		private readonly TileType[,] tiles;

		public Map(int width, int height)
		{
			tiles = new TileType[width, height];
		}

		public int Width { get { return tiles.GetLength(0); } }
		public int Height { get { return tiles.GetLength(1); } }

		public bool Contains(IntVec2 p)
		{
			return p.x >= 0 && p.y >= 0 && p.x < Width && p.y < Height;
		}

		public TileType Get(IntVec2 p)
		{
			return Contains(p) ? tiles[p.x, p.y] : TileType.Wall;
		}

		public void Set(IntVec2 p, TileType tile)
		{
			tiles[p.x, p.y] = tile;
		}
	}

	/// <summary>
	/// Which tiles lie within Radius of a burning torch, on a wall or on the stage.
	/// </summary>
	public class Lighting
	{
		public const int Radius = 3;

		private readonly Stage stage;
		private readonly HashSet<IntVec2> lit = new HashSet<IntVec2>();

		public Lighting(Stage stage)
		{
			this.stage = stage;
		}

		public void Refresh()
		{
			var map = stage.Map;
			var torches = new List<IntVec2>();
			for (int x = 0; x < map.Width; x++)
				for (int y = 0; y < map.Height; y++)
					if (Tile.IsTorch(map.Get(new IntVec2(x, y))))
						torches.Add(new IntVec2(x, y));
			torches.AddRange(stage.Items.Where(item => GameConfigHelper.IsBurningTorch(item.Config)).Select(item => item.Position));

			lit.Clear();
			foreach (var torch in torches)
				for (int x = -Radius; x <= Radius; x++)
					for (int y = -Radius; y <= Radius; y++)
						if (x * x + y * y <= Radius * Radius && map.Contains(torch + new IntVec2(x, y)))
							lit.Add(torch + new IntVec2(x, y));
		}

		public bool IsLit(IntVec2 pos)
		{
			return lit.Contains(pos);
		}
	}
}

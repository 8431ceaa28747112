// Stand-in for the maker's utility library (TorvaRio.Math), which no registry serves:
// only the members this library calls.
using System;

namespace TorvaRio.Math
{
	public struct IntVec2
	{
		public static readonly IntVec2 zero = new IntVec2(0, 0);

		public int x;
		public int y;

		public IntVec2(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public static IntVec2 operator +(IntVec2 a, IntVec2 b) { return new IntVec2(a.x + b.x, a.y + b.y); }
		public static IntVec2 operator -(IntVec2 a, IntVec2 b) { return new IntVec2(a.x - b.x, a.y - b.y); }
		public static bool operator ==(IntVec2 a, IntVec2 b) { return a.x == b.x && a.y == b.y; }
		public static bool operator !=(IntVec2 a, IntVec2 b) { return !(a == b); }

		public override bool Equals(object obj) { return obj is IntVec2 && this == (IntVec2) obj; }
		public override int GetHashCode() { return x * 397 ^ y; }
		public override string ToString() { return "(" + x + ", " + y + ")"; }
	}

	/// <summary>
	/// A rectangle of cells from Min up to ExclMax, which is exclusive.
	/// </summary>
	public struct IntRect
	{
		public IntVec2 Min;
		public IntVec2 ExclMax;

		public IntRect(IntVec2 min, IntVec2 exclMax)
		{
			this.Min = min;
			this.ExclMax = exclMax;
		}

		public bool Contains(IntVec2 p)
		{
			return p.x >= Min.x && p.y >= Min.y && p.x < ExclMax.x && p.y < ExclMax.y;
		}
	}

	/// <summary>
	/// Rows run top first, so N is y - 1.
	/// </summary>
	public enum Direction { N, E, S, W }

	public static class MathExtensions
	{
		public static IntVec2 ToIntVec2(this Direction dir)
		{
			switch (dir) {
				case Direction.N: return new IntVec2(0, -1);
				case Direction.E: return new IntVec2(1, 0);
				case Direction.S: return new IntVec2(0, 1);
				default: return new IntVec2(-1, 0);
			}
		}

		/// <summary>
		/// A normally distributed int around value, with three standard deviations at pct percent
		/// of it, cut so that it is never more than pct percent away.
		/// </summary>
		public static int NormalIntWithMaxDevPct(this Random rnd, int value, int pct)
		{
			double maxDev = System.Math.Abs(value) * pct / 100.0;
			double gauss = System.Math.Sqrt(-2.0 * System.Math.Log(1.0 - rnd.NextDouble())) * System.Math.Cos(2.0 * System.Math.PI * rnd.NextDouble());
			return value + (int) System.Math.Max(-maxDev, System.Math.Min(maxDev, gauss * maxDev / 3.0));
		}
	}
}

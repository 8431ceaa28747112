/*
 * Stores a small grid of cells as a width×height bounding box plus a 64-bit mask, where cell (x,
 * y) is bit y*width+x, so row 0 holds the lowest bits. Contains, both Intersects overloads and
 * Enumerate all walk the bits in that same row-major order, so a shape can hold at most 64 cells.
 * Restore copies the three serialized fields straight back without checking them.
 */
using System.Collections.Generic;
using TorvaRio.Math;
using EpicQuest;
using EpicQuest.Messages;

namespace EpicQuest.Dungeon
{
    public class Shape: ISerializableShape
    {
        /// <summary>
        /// A 1x1 shape whose mask is just bit 0.
        /// </summary>
        public static readonly Shape tile = Shape.Rectangle(1, 1);

        public Shape(int width, int height, long mask)
        {
            this.Width = width;
            this.Height = height;
            this.Mask = mask;
        }

        Shape() {}

        public int Width { get; private set; }
        public int Height { get; private set; }
        public long Mask { get; private set; }

        #region statics

        /// <summary>
        /// Sets the low width*height bits, e.g. 2x3 gives shift 6 and mask 0x3F. At 64 cells every
        /// bit is set.
        /// </summary>
        public static Shape Rectangle(int width, int height)
        {
            int shift = width * height;
			// C# masks a long's shift count to its low six bits, so 1L << 64 would equal 1 and
			// give a mask of 0; the 64-cell case therefore sets all bits directly.
			return new Shape(width, height, shift >= 64 ? -1L : (1L << shift) - 1);
        }

        public static Shape Restore(IGameConfig gameConfig, ISerializableShape src)
        {
            var self = new Shape();
            self.Width = src.Width;
            self.Height = src.Height;
            self.Mask = src.Mask;
            return self;
        }

        /// <summary>
        /// True only if the mask has a set cell in the leftmost column, the rightmost column, the
        /// top row and the bottom row. For example, a 2x2 shape with mask 0b0001 has nothing at bit
        /// 1 or bit 3 in the right column, so it gives false.
        /// </summary>
        static bool EdgeCheck(int width, int height, long mask)
        {
            bool foundL = false, foundR = false;
            // Each loop stops early once both of its edges have been found.
            for (int iy = 0; iy < height && !(foundL && foundR); iy++)
            {
                if ((mask >> (iy * width) & 1) == 1)
                    foundL = true;
                if ((mask >> ((iy+1) * width - 1) & 1) == 1)
                    foundR = true;
            }

            bool foundT = false, foundB = false;
            for (int ix = 0; ix < width && !(foundT && foundB); ix++)
            {
                if ((mask >> ix & 1) == 1)
                    foundT = true;
                if ((mask >> ((height-1) * width + ix) & 1) == 1)
                    foundB = true;
            }

            return foundL && foundR && foundT && foundB; 
        }

        #endregion statics

        public IntVec2 Size
        {
            get { return new IntVec2(Width, Height); }
        }

        /* Returns true if this shape contains the point p. */
        public bool Contains(IntVec2 p)
        {
            // The bounds test runs first, so the shift amount always stays within
            // 0..width*height-1.
            return p.x >= 0 && p.y >= 0 && p.x < this.Width && p.y < this.Height && (this.Mask >> (p.y * this.Width + p.x) & 1) == 1;
        }

        /* Returns true if this shape intersects a given offset of another shape. */
        public bool Intersects(Shape other, IntVec2 offset)
        {
            // offset is where the other shape's origin sits in this shape's grid: this cell (ix,
            // iy) maps to other's cell (ix-offset.x, iy-offset.y). The bounding boxes are compared
            // first as a quick reject.
            if (offset.x >= this.Width || offset.y >= this.Height || offset.x + other.Width <= 0 || offset.y + other.Height <= 0)
                return false;

            // A working copy of the mask is shifted by one bit per cell, so its low bit always
            // belongs to (ix, iy). For example, with this 3x2 and other 1x1 at (1,1), row 0 is
            // skipped by shifting 3, and in row 1 only ix=1 maps to other's bit 0.
            long mask = this.Mask;
            for (int iy = 0; iy < this.Height; iy++)
            {
                var oy = iy - offset.y;
                if (oy >= 0 && oy < other.Height)
                {
                    for (int ix = 0; ix < this.Width; ix++)
                    {
                        if ((mask & 1) == 1)
                        {
                            var ox = ix - offset.x;
                            if (ox >= 0 && ox < other.Width && (other.Mask & (1L << (oy * other.Width + ox))) != 0)
                                return true;
                        }
                        mask >>= 1;
                    }
                }
                else
                {
                    // Skipping a row that misses the other shape must still consume its width
                    // bits, or later rows would read the wrong cells.
                    mask >>= this.Width;
                }
            }

            return false;
        }

        /* Returns true if this shape intersects an IntRect. */
        public bool Intersects(IntRect rect)
        {
            // ExclMax is exclusive, so a rect ending at 0 cannot overlap. Otherwise each set cell
            // is tested against the rect until one matches.
            if (rect.Min.x >= this.Width || rect.Min.y >= this.Height || rect.ExclMax.x <= 0 || rect.ExclMax.y <= 0)
                return false;

            foreach (IntVec2 p in Enumerate())
            {
                if (rect.Contains(p))
                    return true;
            }

            return false;
        }

        /* Enumerates the cells that are set in this shape. */
        public IEnumerable<IntVec2> Enumerate()
        {
            // The iteration is lazy and yields cells row by row, with x rising within each row.
            long m = this.Mask;
            for (int iy = 0; iy < this.Height; iy++)
            {
                for (int ix = 0; ix < this.Width; ix++)
                {
                    if ((m & 1) == 1)
                        yield return new IntVec2(ix, iy);
                    m >>= 1;
                }
            }
        }               

        #region ISerializableShape
        int ISerializableShape.Width { get { return this.Width; } }
        int ISerializableShape.Height { get { return this.Height; } }
        long ISerializableShape.Mask { get { return this.Mask; } }
        #endregion
    } // end class Shape
} // end namespace EpicQuest.Dungeon

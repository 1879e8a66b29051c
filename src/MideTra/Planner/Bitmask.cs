/*
 * A fixed-size set of bits stored in 32-bit cells, with bit i in cell i / 32 at position i % 32.
 * The size is fixed at construction. The bulk operations work cell by cell over this mask's own
 * cell count, so operands must be at least as large. The spare bits above the size in the last
 * cell take part in those operations, in Matches and in the fingerprint.
 */
namespace MideTra.Planner
{
    using System.Diagnostics;

    public class Bitmask
    {
        public const byte CELLWIDTH = 32;
        internal readonly uint[] cells;
        
        private readonly ushort bitcount;
        private readonly ushort cellcount;

        /// <summary>
        /// The cells start at zero, so every bit is clear.
        /// </summary>
        public Bitmask(ushort bitcount)
        {
            this.bitcount = bitcount;
            this.cellcount = CellCount(bitcount);
            this.cells = new uint[this.cellcount];
        }

        /// <summary>
        /// With Conditional, calls are removed, argument expressions included, from builds that
        /// define neither DEBUG nor UNITY_EDITOR.
        /// </summary>
        [Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
        internal static void Assert(bool condition)
        {
        }

        internal static ushort CellCount(ushort bitcount)
        {
            // Rounds up: 32 bits need 1 cell, 33 need 2, and 0 need none.
            return (ushort) ((bitcount / CELLWIDTH) +
                             (bitcount % CELLWIDTH != 0 ? 1 : 0));
        }

        /// <summary>
        /// Returns the size from construction, not the number of set bits.
        /// </summary>
        public int CountBits { get { return bitcount; } }
        
        public bool Get(ushort index)
        {
            // There is no check against bitcount: an index past the size but inside the last cell
            // reads a spare bit, and one past the last cell throws.
            return ((cells[index / CELLWIDTH] & (1 << (index % CELLWIDTH))) != 0);
        }

        public void Set(ushort index, bool value)
        {
            int cell = index / CELLWIDTH;
            uint mask = (uint) (1 << (index % CELLWIDTH));
            if (value) {
                cells[cell] |= mask;
            } else {
                cells[cell] &= ~mask;
            } 
        }

        public void SetAll()
        { 
            // Spare bits above bitcount are set too. With 40 bits both cells become all ones, so a
            // mask filled here does not match one built by 40 Set calls.
            for (uint ii = 0; ii < cellcount; ii++) { cells[ii] = uint.MaxValue; }
        }

        public void ClearAll()
        { 
            for (uint ii = 0; ii < cellcount; ii++) { cells[ii] = 0; }
        }

        public void NotAll()
        { 
            for (uint ii = 0; ii < cellcount; ii++) { cells[ii] = ~cells[ii]; }
        }

        public void NotFrom(Bitmask a)
        {
            for (uint ii = 0; ii < cellcount; ii++) { cells[ii] = ~a.cells[ii]; }
        }

        public void SetFrom(Bitmask a)
        {
            for (uint ii = 0; ii < cellcount; ii++) { cells[ii] = a.cells[ii]; }
        }

        public void SetFrom(ref uint[] a)
        {
            for (uint ii = 0; ii < cellcount; ii++) { cells[ii] = a[ii]; }
        }

        /// <summary>
        /// Each output cell depends only on the same cell of the inputs, so this mask may itself be
        /// passed as an operand.
        /// </summary>
        public void AndFrom(Bitmask a, Bitmask b)
        {
            for (uint ii = 0; ii < cellcount; ii++) { cells[ii] = a.cells[ii] & b.cells[ii]; }
        }

        public void AndWith(Bitmask a)
        {
            for (uint ii = 0; ii < cellcount; ii++) { cells[ii] = cells[ii] & a.cells[ii]; }
        }

        public void OrFrom(Bitmask a, Bitmask b)
        {
            for (uint ii = 0; ii < cellcount; ii++) { cells[ii] = a.cells[ii] | b.cells[ii]; }
        }

        public void OrWith(Bitmask a)
        {
            for (uint ii = 0; ii < cellcount; ii++) { cells[ii] = cells[ii] | a.cells[ii]; }
        }

        public void XorFrom(Bitmask a, Bitmask b)
        {
            for (uint ii = 0; ii < cellcount; ii++) { cells[ii] = a.cells[ii] ^ b.cells[ii]; }
        }

        public void XorWith(Bitmask a)
        {
            for (uint ii = 0; ii < cellcount; ii++) { cells[ii] = cells[ii] ^ a.cells[ii]; }
        }

        public void NandFrom(Bitmask a, Bitmask b)
        {
            for (uint ii = 0; ii < cellcount; ii++) { cells[ii] = ~(a.cells[ii] & b.cells[ii]); }
        }

        public void NandWith(Bitmask a)
        {
            for (uint ii = 0; ii < cellcount; ii++) { cells[ii] = ~(cells[ii] & a.cells[ii]); }
        }

        public void NorFrom(Bitmask a, Bitmask b)
        {
            for (uint ii = 0; ii < cellcount; ii++) { cells[ii] = ~(a.cells[ii] | b.cells[ii]); }
        }

        public void NorWith(Bitmask a)
        {
            for (uint ii = 0; ii < cellcount; ii++) { cells[ii] = ~(cells[ii] | a.cells[ii]); }
        }

        public void AndNotFrom(Bitmask a, Bitmask b)
        {
            for (uint ii = 0; ii < cellcount; ii++) { cells[ii] = a.cells[ii] & ~b.cells[ii]; }
        }

        public void AndNotWith(Bitmask a)
        {
            for (uint ii = 0; ii < cellcount; ii++) { cells[ii] = cells[ii] & ~a.cells[ii]; }
        }

        public void OrNotFrom(Bitmask a, Bitmask b)
        {
            for (uint ii = 0; ii < cellcount; ii++) { cells[ii] = a.cells[ii] | ~b.cells[ii]; }
        }

        public void OrNotWith(Bitmask a)
        {
            for (uint ii = 0; ii < cellcount; ii++) { cells[ii] = cells[ii] | ~a.cells[ii]; }
        }

        public bool Matches(Bitmask a)
        {
            // All cells are compared, spare bits included; a zero-size mask matches anything.
            bool result = true;
            for (uint ii = 0; ii < cellcount; ii++)
            { result = result && (cells[ii] == a.cells[ii]); }
            return result;
        }

        /// <summary>
        /// Scans downward from bitcount − 1 and returns the first index whose bit equals value, or
        /// -1. With 4 bits and only bits 0 and 2 set, true gives 2 and false gives 3.
        /// </summary>
        public int FindMSBIndex(bool value)
        {
            for (int xx = bitcount - 1; xx >= 0; xx--)
            {
                if (Get((ushort) xx) == value)
                {
                    return xx;
                }
            }
            return -1;
        }
        
        /// <summary>
        /// Same scan upward: for that mask, true gives 0 and false gives 1.
        /// </summary>
        public int FindLSBIndex(bool value)
        {
            for (int xx = 0; xx < bitcount; xx++)
            {
                if (Get((ushort) xx) == value)
                {
                    return xx;
                }
            }
            return -1;
        }

        /// <summary>
        /// a must hold at least cellcount entries.
        /// </summary>
        public bool Matches(ref uint[] a)
        {
            bool result = true;
            for (uint ii = 0; ii < cellcount; ii++)
            { result = result && (cells[ii] == a[ii]); }
            return result;
        }

        /// <summary>
        /// Raw cell access bypasses the bit indexing, so a value written here may set spare bits.
        /// </summary>
        internal void SetCell(ushort cell, uint value)
        {
            cells[cell] = value;
        }

        internal uint GetCell(ushort cell)
        {
            return cells[cell];
        }

        internal uint GetFingerprint()
        {
            // XOR of all cells: equal masks give equal fingerprints, but different ones can
            // collide. For example, cells {1, 2} and {2, 1} both give 3.
            uint f = 0;
            for (uint ii = 0; ii < cellcount; ii++) { f = f ^ cells[ii]; }
            return f;
        }
    }
}

/*
 * Generates and checks small Fundoku boards. Each board is a 4x4 grid whose rows, columns and four
 * 2x2 boxes must each hold the values 1 to 4 once. GetNewGame accepts only settings equal to one
 * of the three presets and builds a SmallFundokuGame. The base constructor of that game fills a
 * solved grid from the seed and then makes some cells writable. The board is a flat row-major
 * array of FundokuCell, shared by the generator, the row, column and box checks, and IsSolved. The
 * box check is split: the subclass says which cells form each box, and the base class judges the
 * counts.
 */
using System;
using System.Runtime.Serialization;

namespace Fundoku
{
    /// <summary>
    /// One board square: a value plus a flag, fixed at construction, that decides whether the value
    /// may change.
    /// </summary>
    public class FundokuCell
    {
        public FundokuCell(uint value, bool isReadOnly)
        {
            this.v = value;
            this.isReadOnly = isReadOnly;
        }

        public uint Value
        {
            get
            {
                return this.v;
            }
            set
            {
                // Writes to a read-only cell are dropped silently, with no exception, so given
                // cells keep their generated value.
                if (!this.isReadOnly)
                {
                    this.v = value;
                }
            }
        }

        public override string ToString()
        {
            // Prints the value, then R for read-only or W for writable; a writable 3 gives [3,W].
            return string.Format("[{0},{1}]", this.Value, this.isReadOnly ? "R" : "W");
        }

        private uint v;
        public readonly bool isReadOnly;
    }

    /// <summary>
    /// Serializable, with the protected (info, context) constructor below, so a serialization
    /// formatter can rebuild the exception.
    /// </summary>
    [Serializable]
    internal class FundokuException : Exception
    {
        public FundokuException()
        {
        }

        public FundokuException(string message) : base(message)
        {
        }

        public FundokuException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected FundokuException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    public class FundokuFactory
    {
        /// <summary>
        /// Lists the three presets from fewest to most blank cells.
        /// </summary>
        public static FundokuSettings[] GetAvailableSettings()
        {
            return new FundokuSettings[]
            {
                FundokuFactory.SMALL_EASY,
                FundokuFactory.SMALL_MEDIUM,
                FundokuFactory.SMALL_HARD
            };
        }

        public static IFundokuGame GetNewGame(FundokuSettings settings, int seed)
        {
            // Matching uses FundokuSettings.Equals, so a new FundokuSettings(4, 5) built elsewhere
            // is accepted like SMALL_MEDIUM; any other size or count throws FundokuException.
            if (FundokuFactory.SMALL_EASY.Equals(settings) || FundokuFactory.SMALL_MEDIUM.Equals(settings) || FundokuFactory.SMALL_HARD.Equals(settings))
            {
                return new FundokuFactory.SmallFundokuGame(settings, seed);
            }
            throw new FundokuException("Settings '" + settings + "' no supported");
        }

        /// <summary>
        /// All three presets use a 4x4 grid and differ only in how many of the 16 cells are
        /// blanked: 4, 5 or 6.
        /// </summary>
        public static readonly FundokuSettings SMALL_EASY = new FundokuFactory.SmallFundoukuSettings(4U);
        public static readonly FundokuSettings SMALL_MEDIUM = new FundokuFactory.SmallFundoukuSettings(5U);
        public static readonly FundokuSettings SMALL_HARD = new FundokuFactory.SmallFundoukuSettings(6U);

        private class SmallFundoukuSettings : FundokuSettings
        {
            public SmallFundoukuSettings(uint numOfMissingPieces) : base(4U, numOfMissingPieces)
            {
            }
        }

        private abstract class AbstractFundokuGame : IFundokuGame
        {
            public AbstractFundokuGame(FundokuSettings settings, int seed)
            {
                int size = (int)settings.size;
                int cellCount = size * size;
                this.settings = settings;
                this.maxValue = size;
                FundokuCell[] cells = this.table = new FundokuCell[cellCount];
                Random random = new Random(seed);
                uint row = 0U;
                uint index = 0U;
                uint value = 1U;
                // Starts from a grid where each row repeats one value: row 0 is all 1s, row 1 all
                // 2s, and so on. Every column already holds 1..size once, but rows and boxes do
                // not yet.
                while (row < (uint)size)
                {
                    for (int i = 0; i < size; i++)
                    {
                        cells[index] = new FundokuCell(value, true);
                        index += 1U;
                    }
                    row += 1U;
                    value += 1U;
                }
                // Each pass swaps two random cells, possibly the same one, and the loop stops at
                // the first grid that passes the row, column and box checks. There is no cap on
                // passes. A given seed yields the same swaps and blanks, because all randomness
                // comes from this one Random.
                for (; ; )
                {
                    int first = random.Next(0, cellCount);
                    int second = random.Next(0, cellCount);
                    FundokuCell temp = cells[first];
                    cells[first] = cells[second];
                    cells[second] = temp;
                    if (this.CheckRows() && this.CheckColumns() && this.CheckBoxes())
                    {
                        break;
                    }
                }
                // Blanks numOfMissingPieces distinct cells, because the retry loop skips cells
                // that are already writable. The new cell keeps the solved value, so the grid
                // still counts as solved until a player changes a writable cell.
                for (uint missing = settings.numOfMissingPieces; missing > 0U; missing -= 1U)
                {
                    int blank;
                    do
                    {
                        blank = random.Next(0, cellCount);
                    }
                    while (!cells[blank].isReadOnly);
                    // A new cell is created because isReadOnly is a readonly field and cannot be
                    // cleared in place.
                    cells[blank] = new FundokuCell(cells[blank].Value, false);
                }
            }

            /// <summary>
            /// One text line per row: cells are separated by tabs and each row ends with CRLF.
            /// </summary>
            public override string ToString()
            {
                FundokuCell[] cells = this.table;
                string text = string.Empty;
                uint index = 0U;
                uint size = this.settings.size;
                for (uint row = 0U; row < size; row += 1U)
                {
                    for (uint column = 0U; column < size; column += 1U)
                    {
                        text = text + cells[index] + "\t";
                        index += 1U;
                    }
                    text += "\r\n";
                }
                return text;
            }

            /// <summary>
            /// These three loops walk from the last index down to 0 and return false at the first
            /// failing row, column or box.
            /// </summary>
            private bool CheckRows()
            {
                for (int i = (int)(this.settings.size - 1U); i >= 0; i--)
                {
                    if (!this.CheckRow((uint)i))
                    {
                        return false;
                    }
                }
                return true;
            }

            private bool CheckColumns()
            {
                for (int i = (int)(this.settings.size - 1U); i >= 0; i--)
                {
                    if (!this.CheckColumn((uint)i))
                    {
                        return false;
                    }
                }
                return true;
            }

            private bool CheckBoxes()
            {
                for (int i = (int)(this.settings.size - 1U); i >= 0; i--)
                {
                    if (!this.CheckBox((uint)i))
                    {
                        return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// Zeroes a per-value tally, has the subclass add one for each value found in the box,
            /// then requires every value exactly once. The subclass result is ignored, but if it
            /// stops early on a 0, fewer than size increments leave some tally at 0, so the box
            /// still fails.
            /// </summary>
            private bool CheckBox(uint box)
            {
                FundokuCell[] cells = this.table;
                uint size = this.settings.size;
                uint[] counts = new uint[(int)size];
                for (uint i = 0U; i < size; i += 1U)
                {
                    counts[i] = 0U;
                }
                this.CountNumbersInBoxes(box, cells, size, counts);
                for (uint i = 0U; i < size; i += 1U)
                {
                    if (counts[i] != 1U)
                    {
                        return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// Reads one row from row*size in steps of 1; row 2 of a 4x4 grid reads indices 8 to
            /// 11. A 0 fails at once. Otherwise counts[value-1] is bumped, and every count must end
            /// at exactly 1.
            /// </summary>
            protected bool CheckRow(uint row)
            {
                FundokuCell[] cells = this.table;
                uint size = this.settings.size;
                uint[] counts = new uint[(int)size];
                for (uint i = 0U; i < size; i += 1U)
                {
                    counts[i] = 0U;
                }
                uint column = 0U;
                uint index = row * size;
                while (column < size)
                {
                    uint value = cells[index].Value;
                    if (value == 0U)
                    {
                        return false;
                    }
                    counts[value - 1U] += 1U;
                    column += 1U;
                    index += 1U;
                }
                for (uint i = 0U; i < size; i += 1U)
                {
                    if (counts[i] != 1U)
                    {
                        return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// Same tally as CheckRow, but down one column: it starts at the column index and steps
            /// by size, so column 1 reads 1, 5, 9, 13.
            /// </summary>
            protected bool CheckColumn(uint column)
            {
                FundokuCell[] cells = this.table;
                uint size = this.settings.size;
                uint[] counts = new uint[(int)size];
                for (uint i = 0U; i < size; i += 1U)
                {
                    counts[i] = 0U;
                }
                uint row = 0U;
                uint index = column;
                while (row < size)
                {
                    uint value = cells[index].Value;
                    if (value == 0U)
                    {
                        return false;
                    }
                    counts[value - 1U] += 1U;
                    row += 1U;
                    index += size;
                }
                for (uint i = 0U; i < size; i += 1U)
                {
                    if (counts[i] != 1U)
                    {
                        return false;
                    }
                }
                return true;
            }

            public FundokuSettings GetSettings()
            {
                return this.settings;
            }

            /// <summary>
            /// Returns the board array itself, so Value writes made through it change what IsSolved
            /// sees.
            /// </summary>
            public FundokuCell[] GetTable()
            {
                return this.table;
            }

            /// <summary>
            /// Uses the same three checks that end generation; a 0 in any cell makes it false.
            /// </summary>
            public bool IsSolved()
            {
                return this.CheckRows() && this.CheckColumns() && this.CheckBoxes();
            }

            protected readonly FundokuCell[] table;
            protected readonly FundokuSettings settings;
            protected readonly int maxValue;
            /// <summary>
            /// Adds one to values[v-1] for each value v in the given box and returns false on a 0;
            /// the caller zeroes values beforehand and checks the counts afterwards.
            /// </summary>
            protected abstract bool CountNumbersInBoxes(uint box, FundokuCell[] table, uint size, uint[] values);
        }

        private class SmallFundokuGame : FundokuFactory.AbstractFundokuGame
        {
            public SmallFundokuGame(FundokuSettings settings, int seed) : base(settings, seed)
            {
            }

            protected override bool CountNumbersInBoxes(uint box, FundokuCell[] table, uint size, uint[] values)
            {
                uint visited = 0U;
                // Top-left index of a 2x2 box in a 4x4 grid: box%2 picks the left or right half,
                // and box/2 skips two full rows. Boxes 0, 1, 2 and 3 start at 0, 2, 8 and 10.
                uint rowStart = box % 2U * (size / 2U) + box / 2U * size * 2U;
                uint offset = 0U;
                while (visited < size)
                {
                    uint value = table[rowStart + offset].Value;
                    if (value == 0U)
                    {
                        return false;
                    }
                    values[value - 1U] += 1U;
                    offset += 1U;
                    // After size/2 cells it drops one row back to the box's first column, so box 3
                    // reads 10, 11, 14, 15.
                    if (offset >= size / 2U)
                    {
                        offset = 0U;
                        rowStart += size;
                    }
                    visited += 1U;
                }
                return true;
            }
        }
    }

    public class FundokuSettings
    {
        public FundokuSettings(uint size, uint numOfMissingPieces)
        {
            this.size = size;
            this.numOfMissingPieces = numOfMissingPieces;
        }

        /// <summary>
        /// Two settings are equal when size and missing count both match, whatever their subclass.
        /// </summary>
        public override bool Equals(object o)
        {
            return o is FundokuSettings && ((FundokuSettings)o).size == this.size && ((FundokuSettings)o).numOfMissingPieces == this.numOfMissingPieces;
        }

        public override int GetHashCode()
        {
            return (base.GetHashCode() * 7 + this.size.GetHashCode()) * 7 + this.numOfMissingPieces.GetHashCode();
        }

        public override string ToString()
        {
            // Gives text such as "4x4, 5 missing pieces".
            return string.Format("{0}x{0}, {1} missing pieces", this.size, this.numOfMissingPieces);
        }

        public readonly uint size;
        public readonly uint numOfMissingPieces;
    }
}

/*
 * Holds a resizable two-dimensional array of T, indexed by column and then row, and reshapes it in
 * place. It can add or remove rows and columns, merge another grid at an offset, trim empty border
 * lines, flip, and turn by quarter turns. Each reshaping method builds a new array of the target
 * size, copies cells across with an index mapping, and then replaces the single cells field, so
 * any cell that is not copied holds default(T). GridPosition pairs a column with a row for
 * indexing and converts to and from Unity vectors, with the row on the negative y axis.
 */
using UnityEngine;

namespace Utils.Data
{
    public class Grid<T>
    {
        /// <summary>
        /// Dimension 0 is the column and dimension 1 is the row, which is what Columns and Rows
        /// read back.
        /// </summary>
        T[,] cells;

        public Grid()
            : this(0, 0)
        { }

        public Grid(int columns, int rows)
        {
            cells = new T[columns, rows];
        }

        /// <summary>
        /// Shares original's array instead of copying it, so writes through either grid show in
        /// both until one of them reshapes and gets a new array.
        /// </summary>
        public Grid(Grid<T> original)
        {
            cells = original.cells;
        }

        public T this[int column, int row]
        {
            get
            {
                return cells[column, row];
            }
            set
            {
                cells[column, row] = value;
            }
        }

        public T this[GridPosition gridPosition]
        {
            get
            {
                return cells[gridPosition.Column, gridPosition.Row];
            }
            set
            {
                cells[gridPosition.Column, gridPosition.Row] = value;
            }
        }

        public int Columns
        {
            get
            {
                return cells.GetLength(0);
            }
        }

        public int Rows
        {
            get
            {
                return cells.GetLength(1);
            }
        }

        /// <summary>
        /// New rows hold default(T). With inFront the old rows move down by amount, so the new rows
        /// sit at indices 0 to amount-1; otherwise the new rows are appended after the last row.
        /// </summary>
        public void AddRow(int amount = 1, bool inFront = false)
        {
            T[,] newCells = new T[Columns, Rows + amount];
            for (int j = 0; j < Columns; j++)
            {
                for (int i = 0; i < Rows; i++)
                {
                    newCells[j, inFront ? i + amount : i] = cells[j, i];
                }
            }
            cells = newCells;
        }

        /// <summary>
        /// Works like AddRow along the column dimension: with inFront the old columns shift right
        /// by amount.
        /// </summary>
        public void AddColumn(int amount = 1, bool inFront = false)
        {
            T[,] newCells = new T[Columns + amount, Rows];
            for (int j = 0; j < Columns; j++)
            {
                for (int i = 0; i < Rows; i++)
                {
                    newCells[inFront ? j + amount : j, i] = cells[j, i];
                }
            }
            cells = newCells;
        }

        /// <summary>
        /// Keeps Rows - amount rows. With inFront it drops the first amount rows by reading from i
        /// + amount; otherwise the last rows go. An amount larger than Rows gives a negative
        /// length, and the allocation throws.
        /// </summary>
        public void RemoveRow(int amount = 1, bool inFront = false)
        {
            T[,] newCells = new T[Columns, Rows - amount];
            for (int j = 0; j < Columns; j++)
            {
                for (int i = 0; i < Rows - amount; i++)
                {
                    newCells[j, i] = cells[j, inFront ? i + amount : i];
                }
            }
            cells = newCells;
        }

        public void RemoveColumn(int amount = 1, bool inFront = false)
        {
            T[,] newCells = new T[Columns - amount, Rows];
            for (int j = 0; j < Columns - amount; j++)
            {
                for (int i = 0; i < Rows; i++)
                {
                    newCells[j, i] = cells[inFront ? j + amount : j, i];
                }
            }
            cells = newCells;
        }

        /// <summary>
        /// Rows at or after index are read from one position further on, which closes the gap; e.g.
        /// with 4 rows and index 1, new rows 0, 1, 2 come from old rows 0, 2, 3. An index at or
        /// past the last row simply drops the last row.
        /// </summary>
        public void RemoveRowAtIndex(int index)
        {
            int rows = Rows - 1;
            T[,] newCells = new T[Columns, rows];
            for (int j = 0; j < Columns; j++)
            {
                for (int i = 0; i < rows; i++)
                {
                    newCells[j, i] = cells[j, i >= index ? i + 1 : i];
                }
            }
            cells = newCells;
        }

        public void RemoveColumnAtIndex(int index)
        {
            int columns = Columns - 1;
            T[,] newCells = new T[columns, Rows];
            for (int j = 0; j < columns; j++)
            {
                for (int i = 0; i < Rows; i++)
                {
                    newCells[j, i] = cells[j >= index ? j + 1 : j, i];
                }
            }
            cells = newCells;
        }

        /// <summary>
        /// Merges grid into this one with its top-left corner at (column, row) of this grid,
        /// growing the array as needed; cells covered by neither grid stay default(T).
        /// </summary>
        public void Add(Grid<T> grid, int column, int row, bool overrideExisting = true)
        {
            // startColumn and startRow are how far this grid's own content moves. They are
            // non-zero only for a negative offset, and in that case the added grid is anchored at
            // 0.
            int columns, startColumn, rows, startRow;
            if (column < 0)
            {
                startColumn = Mathf.Abs(column);
                // This grid's content moves right by |column|, so the width must also hold an added
                // grid that reaches further; e.g. 3 columns, column -1, added width 5 gives 5 columns.
                columns = Columns + startColumn > grid.Columns ? Columns + startColumn : grid.Columns;
                column = 0;
            }
            else
            {
                startColumn = 0;
                // For a non-negative offset, the width is the larger of this grid's width and the
                // added grid's far edge; e.g. 3 columns, column 2 and an added width of 4 give 6
                // columns.
                columns = Columns > column + grid.Columns ? Columns : column + grid.Columns;
            }
            if (row < 0)
            {
                startRow = Mathf.Abs(row);
                rows = Rows + startRow > grid.Rows ? Rows + startRow : grid.Rows;
                row = 0;
            }
            else
            {
                startRow = 0;
                rows = Rows > row + grid.Rows ? Rows : row + grid.Rows;
            }
            T[,] newCells = new T[columns, rows];
            // Where the two grids overlap, the added grid wins when overrideExisting is true; the
            // other branch tests this grid first, so its own cells are kept.
            if (overrideExisting)
            {
                for (int j = 0; j < columns; j++)
                {
                    for (int i = 0; i < rows; i++)
                    {
                        if (j >= column && j < column + grid.Columns && i >= row && i < row + grid.Rows)
                        {
                            newCells[j, i] = grid[j - column, i - row];
                        }
                        else if (j >= startColumn && j < startColumn + Columns && i >= startRow && i < startRow + Rows)
                        {
                            newCells[j, i] = cells[j - startColumn, i - startRow];
                        }
                    }
                }
            }
            else
            {
                for (int j = 0; j < columns; j++)
                {
                    for (int i = 0; i < rows; i++)
                    {
                        if (j >= startColumn && j < startColumn + Columns && i >= startRow && i < startRow + Rows)
                        {
                            newCells[j, i] = cells[j - startColumn, i - startRow];
                        }
                        else if (j >= column && j < column + grid.Columns && i >= row && i < row + grid.Rows)
                        {
                            newCells[j, i] = grid[j - column, i - row];
                        }
                    }
                }
            }
            cells = newCells;
        }

        public bool Contains(T obj)
        {
            for (int j = 0; j < Columns; j++)
            {
                for (int i = 0; i < Rows; i++)
                {
                    // Uses the static object.Equals, so null cells and a null obj are compared
                    // without throwing.
                    if (Equals(cells[j, i], obj))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool IsInsideBounds(int column, int row)
        {
            return column >= 0 && column < cells.GetLength(0) && row >= 0 && row < cells.GetLength(1);
        }

        public bool IsInsideBounds(GridPosition gridPosition)
        {
            return IsInsideBounds(gridPosition.Column, gridPosition.Row);
        }

        /// <summary>
        /// Shrinks the grid to the bounding box of its non-empty cells: i and j find the first and
        /// last non-empty rows, and k and l find the first and last non-empty columns.
        /// </summary>
        public void Trim()
        {
            int i = 0;
            for (; i < Rows; i++)
            {
                if (IsNotEmpty(true, i))
                {
                    break;
                }
            }
            int j = Rows - 1;
            for (; j >= 0; j--)
            {
                if (IsNotEmpty(true, j))
                {
                    break;
                }
            }
            int k = 0;
            for (; k < Columns; k++)
            {
                if (IsNotEmpty(false, k))
                {
                    break;
                }
            }
            int l = Columns - 1;
            for (; l >= 0; l--)
            {
                if (IsNotEmpty(false, l))
                {
                    break;
                }
            }
            // When every cell is empty, i ends at Rows and j at -1, so the row length clamps to 0
            // and the copy loops do not run; e.g. 2 empty rows give max(0, -1 - 2 + 1) = 0.
            T[,] newCells = new T[Mathf.Max(0, l - k + 1), Mathf.Max(0, j - i + 1)];
            for (int m = k; m <= l; m++)
            {
                for (int n = i; n <= j; n++)
                {
                    newCells[m - k, n - i] = cells[m, n];
                }
            }
            cells = newCells;
        }

        /// <summary>
        /// Checks one row (when row is true) or one column for any cell that is not null. For a
        /// non-nullable value type T no cell equals null, so Trim removes nothing.
        /// </summary>
        bool IsNotEmpty(bool row, int index)
        {
            int max = row ? Columns : Rows;
            for (int i = 0; i < max; i++)
            {
                if (cells[row ? i : index, row ? index : i] != null)
                {
                    return true;
                }
            }
            return false;
        }

        public void Flip(bool horizontal, bool vertical)
        {
            T[,] newCells = new T[Columns, Rows];
            for (int j = 0; j < Columns; j++)
            {
                for (int i = 0; i < Rows; i++)
                {
                    // horizontal mirrors the columns and vertical mirrors the rows; setting both
                    // gives the same result as Rotate(2).
                    newCells[j, i] = cells[horizontal ? Columns - j - 1 : j, vertical ? Rows - i - 1 : i];
                }
            }
            cells = newCells;
        }

        /// <summary>
        /// amount counts quarter turns and is reduced to the range 0 to 3, so -1 acts as 3 and 5
        /// acts as 1.
        /// </summary>
        public void Rotate(int amount)
        {
            while (amount < 0)
            {
                amount += 4;
            }
            while (amount > 3)
            {
                amount -= 4;
            }
            if (amount == 0)
            {
                return;
            }
            T[,] newCells;
            // Odd numbers of turns swap the two dimensions.
            if (amount % 2 == 0)
            {
                newCells = new T[Columns, Rows];
            }
            else
            {
                newCells = new T[Rows, Columns];
            }
            for (int j = 0; j < Columns; j++)
            {
                for (int i = 0; i < Rows; i++)
                {
                    if (amount == 1)
                    {
                        // With row 0 at the top, this turns the grid clockwise: cell (j, i) goes
                        // to column Rows - i - 1, row j; e.g. in 3 columns by 2 rows, (2, 0) moves
                        // to (1, 2) in the new 2 by 3 grid.
                        newCells[Rows - i - 1, j] = cells[j, i];
                    }
                    if (amount == 2)
                    {
                        newCells[Columns - j - 1, Rows - i - 1] = cells[j, i];
                    }
                    if (amount == 3)
                    {
                        // Three quarter turns, the inverse of amount 1: cell (j, i) goes to column
                        // i, row Columns - j - 1.
                        newCells[i, Columns - j - 1] = cells[j, i];
                    }
                }
            }
            cells = newCells;
        }
    }

    public struct GridPosition
    {
        public int Column;
        public int Row;

        public GridPosition(int column, int row)
        {
            Column = column;
            Row = row;
        }

        public static bool operator ==(GridPosition x, GridPosition y) => x.Column == y.Column && x.Row == y.Row;

        public static bool operator !=(GridPosition x, GridPosition y) => !(x == y);

        public static GridPosition operator +(GridPosition x, GridPosition y) => new GridPosition(x.Column + y.Column, x.Row + y.Row);

        public static GridPosition operator -(GridPosition x, GridPosition y) => new GridPosition(x.Column - y.Column, x.Row - y.Row);

        /// <summary>
        /// The cast throws for null or for any other type, and the catch turns that into false.
        /// </summary>
        public override bool Equals(object o)
        {
            try
            {
                return this == (GridPosition)o;
            }
            catch
            {
                return false;
            }
        }

        public override int GetHashCode()
        {
            return Column * Row + Column;
        }

        /// <summary>
        /// Rows grow downward in world space, so the row becomes negative y; e.g. (2, 3) gives (2,
        /// -3).
        /// </summary>
        public static implicit operator Vector2(GridPosition gridPosition)
        {
            return new Vector2(gridPosition.Column, -gridPosition.Row);
        }

        /// <summary>
        /// Negates y back and truncates toward zero with the int cast; e.g. (2.7, -1.5) gives
        /// column 2, row 1, and (0.5, 0.5) gives row 0.
        /// </summary>
        public static implicit operator GridPosition(Vector2 vector)
        {
            return new GridPosition((int)vector.x, (int)-vector.y);
        }

        public static implicit operator Vector3(GridPosition gridPosition)
        {
            return new Vector3(gridPosition.Column, -gridPosition.Row);
        }

        /// <summary>
        /// Reads only x and y; z is ignored.
        /// </summary>
        public static implicit operator GridPosition(Vector3 vector)
        {
            return new GridPosition((int)vector.x, (int)-vector.y);
        }
    }
}

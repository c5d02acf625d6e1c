/*
 * Keeps values in a two-dimensional array indexed row then column, with numRows and numCols kept
 * equal to its size by Resize; Int2 holds one such index pair.
 */
namespace IxdeVia
{
	// a rows x cols grid of values
	[System.Serializable]
	public class Grid<T>
	{
		public int numRows;
		public int numCols;
		private T[,] cells;
		public Grid()
		{
			cells = new T[0, 0];
		}
		public virtual T Get(int i, int j)
		{
			return cells[i, j];
		}
		public virtual void Set(int i, int j, T value)
		{
			cells[i, j] = value;
		}
		public virtual void Clear()
		{
			Resize(0, 0, default(T));
		}
		/// <summary>
		/// Replaces the array, so earlier values are lost, and fills every cell.
		/// </summary>
		public virtual void Resize(int rows, int cols, T fill)
		{
			cells = new T[rows, cols];
			for (int i = 0; i < rows; i++)
			{
				for (int j = 0; j < cols; j++)
					cells[i, j] = fill;
			}
			numRows = rows;
			numCols = cols;
		}
	}
	[System.Serializable]
	public class Int2
	{
		public int i;
		public int j;
		public Int2(int _i, int _j)
		{
			i = _i;
			j = _j;
		}
	}
}

/// <summary>
/// Builds a grid of prefab instances laid out as staggered hexagonal tiles under this object,
/// stored in a grid by row and column. Start calls Reset with the inspector sizes. Reset destroys
/// any old tiles and instantiates one per cell at GetLocalOffset. GetNbor maps a cell and a
/// direction index to a neighbouring cell in the same staggered layout, and GetGlobalPosition turns
/// a cell into world space.
/// </summary>
[System.Serializable]
public class HexTiler : UnityEngine.MonoBehaviour
{
	public UnityEngine.GameObject prefab;
	public UnityEngine.Vector3 upRightOffset;
	public int initCols;
	public int initRows;
	private IxdeVia.Grid<UnityEngine.GameObject> tiles;
	public HexTiler()
	{
		upRightOffset = new UnityEngine.Vector3(0.75f, 0.5f, 0);
		initCols = 10;
		initRows = 10;
		tiles = new IxdeVia.Grid<UnityEngine.GameObject>();
	}
	private UnityEngine.Vector3 GetLocalOffset(int i, int j)
	{
		float y = upRightOffset.y * i;
		// Odd rows are shifted right by one x offset and columns step by two offsets, so
		// neighbouring rows interleave. With the defaults, (i=3, j=2) gives x = 0.75 + 2*1.5 =
		// 3.75 and y = 1.5.
		float x = ((i % 2) != 0?upRightOffset.x:0) + j * upRightOffset.x * 2;
		return new UnityEngine.Vector3(x, y, 0);
	}
	public virtual UnityEngine.Vector3 GetGlobalPosition(int i, int j)
	{
		return transform.TransformPoint(GetLocalOffset(i, j));
	}
	public virtual  IxdeVia.Grid<UnityEngine.GameObject> GetTiles()
	{
		return tiles;
	}
	/// <summary>
	/// Directions 0 and 3 move two rows; the other four move one row. The diagonal column is j or
	/// j+1 for odd rows and j-1 or j for even rows, which matches the shift in GetLocalOffset. Any
	/// num outside 0-5 returns the cell itself, and results are not checked against the grid size.
	/// </summary>
	public static IxdeVia.Int2 GetNbor(int i, int j, int num)
	{
		IxdeVia.Int2 nbor;
		// For a negative odd i, i % 2 is -1, so that row takes the even branch.
		if (i % 2 == 1)
		{
			switch (num)
			{
				case 0: nbor = new IxdeVia.Int2(i + 2, j); break;
				case 1: nbor = new IxdeVia.Int2(i + 1, j + 1); break;
				case 2: nbor = new IxdeVia.Int2(i - 1, j + 1); break;
				case 3: nbor = new IxdeVia.Int2(i - 2, j); break;
				case 4: nbor = new IxdeVia.Int2(i - 1, j); break;
				case 5: nbor = new IxdeVia.Int2(i + 1, j); break;
				default: nbor = new IxdeVia.Int2(i, j); break;
			}
		}
		else
		{
			switch (num)
			{
				case 0: nbor = new IxdeVia.Int2(i + 2, j); break;
				case 1: nbor = new IxdeVia.Int2(i + 1, j); break;
				case 2: nbor = new IxdeVia.Int2(i - 1, j); break;
				case 3: nbor = new IxdeVia.Int2(i - 2, j); break;
				case 4: nbor = new IxdeVia.Int2(i - 1, j - 1); break;
				case 5: nbor = new IxdeVia.Int2(i + 1, j - 1); break;
				default: nbor = new IxdeVia.Int2(i, j); break;
			}
		}
		return nbor;
	}
	public virtual void Clear()
	{
		for (int i = 0; i < tiles.numRows; i++)
		{
			for (int j = 0; j < tiles.numCols; j++)
				UnityEngine.Object.Destroy(tiles.Get(i, j));
		}
		tiles.Clear();
	}
	public virtual void Reset(int numRows, int numCols)
	{
		// Old tiles are destroyed before the grid is resized, so each cell is refilled from an
		// empty grid.
		Clear();
		tiles.Resize(numRows, numCols, null);
		for (int i = 0; i < numRows; i++)
		{
			for (int j = 0; j < numCols; j++)
			{
				// The tile is spawned at this object's position and then reparented. Its local
				// scale is reassigned afterwards because parenting keeps the world scale rather
				// than the prefab's.
				UnityEngine.GameObject tile = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(prefab, transform.position, prefab.transform.rotation);
				tile.transform.parent = transform;
				tile.transform.localScale = prefab.transform.localScale;
				tile.transform.localPosition = GetLocalOffset(i, j);
				tiles.Set(i, j, tile);
			}
		}
	}
	public virtual void Start()
	{
		Reset(initRows, initCols);
	}
	public virtual void Update()
	{
	}
}

/*
 * Keeps a voxel map in memory and answers every terrain question the game asks of it. LoadMap
 * fills the map from a binary file: a cell grid indexed [z, height, x], a per-column surface
 * height, a layer grid and a walkable flag per column. Mineral loaders then stamp ore cells into
 * the map and attach effect objects to them. Edits go through SetTileData and DeleteBlock, which
 * mark the affected chunks for re-meshing. Timer1Sec advances mined ore cells back through their
 * types. Start must create the chunk grid before any edit runs, and LoadMap must run before the
 * mineral loaders and queries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class WorldGeneraterManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and returned by Inst(); it stays null until Awake has run.
	/// </summary>
	public static WorldGeneraterManager m_Instance = null;
	/// <summary>
	/// Ore layouts keyed first by group number (1 to 10, from LoadMineralGroup) and then by row
	/// index; LoadMineral offsets them by each spawn point.
	/// </summary>
	private Dictionary<int, Dictionary<int, MineralData>> g_MineralBaseData = new Dictionary<int, Dictionary<int, MineralData>>();
	/// <summary>
	/// Mined ore cells waiting to grow back. SetRegenTileData keeps at most one entry per cell
	/// position.
	/// </summary>
	private List<RegenMineralData> m_RegenMineralData = new List<RegenMineralData>();
	
	// 上限
	private int MAX_MINNERDATA = 100;

	// 地图相关
	[Header("Chunks")]
	private Chunk[,] m_pChunk;

	[Header("World Generation")]
	public int seed;
	public float frequency = 0.25f;
	public int octaves = 7;
	/// <summary>
	/// The minimum starts above the maximum so the first window test in CehckGroud always fails and
	/// forces a recompute.
	/// </summary>
	private int m_MinGridX = 1000;
	private int m_MinGridZ = 1000;
	private int m_MaxGridX = -1000;
	private int m_MaxGridZ = -1000;
	public int m_ViewDist = 36;
	private Mesh[]				m_TileObjectMesh;				// 타일정보메쉬

	[Header("Thresholds")]
	public int top = 30;// max world height
	public int snowThresh = 12;
	public int dirtThresh = 7;
	public int sandThresh = 3;
	public int waterThresh = 2;
	public int bottom = 1;// top of the bottom wall

	public static int WATER_TYPE = 29;		// 물 moveable 값을 위해 기본 물값으로 지정
	public static int NOTMOVE_TYPE = 97;		// moveable 값을 위해 기본 움직일수없는 값으로 지정
	public static int MAX_HEIGHT = 32;		// 맵 높이 기본 값으로 지정
	private List<TileData> m_TileData;

	/// <summary>
	/// Indexed [z, x]; a column set to false blocks IsMoveGround at every height.
	/// </summary>
	private bool[,] m_MapMoveData;			// 움직임 정보
	/// <summary>
	/// Indexed [z, height, x] with height from 0 to MAX_HEIGHT-1; 0 is an empty cell.
	/// </summary>
	private short[,,]	m_MapData;			// 맵 정보
	private short[,,]	m_MapStratum;		// 맵 정보 지표면 정보
	public int MAP_WIDTH = 0;				// 맵 너비
	public int MAP_HEIGHT = 0;				// 맵 넓이
	/// <summary>
	/// Indexed [z, x]; stored as a byte, so heights above 255 would wrap.
	/// </summary>
	private byte[,] m_TileHeight;			// 지형높이(카메라 처리용)
	/// <summary>
	/// Keys are insertion indices; GetMineralIdx and GetMineralPos map between keys and cell
	/// positions.
	/// </summary>
	Dictionary<int, MineralData> g_MineralData = null;
	Dictionary<int, MineralDataPoint> g_MineralPointData = null;

	private Mesh[] m_CubeCornerMesh;
	private MeshRenderer m_CubeCornerRender;

	public void LoadMineralGroup()
	{
		// Reads MaterialData_1.csv to MaterialData_10.csv and skips any number that has no file.
		// Calling this twice throws, because Dictionary.Add rejects a group key that is already
		// present.
		for(int j1 = 1 ; j1 <= 10 ; ++j1 )
		{
			string path = string.Format("{0}/tables/MaterialData_{1}.csv", FN.DataPath, j1);
			if (!File.Exists(path))
				continue;

			StreamReader reader = new StreamReader(path, System.Text.Encoding.Default);
			if (reader == null)
				continue;

			Dictionary<int, MineralData> MineralTemp = new Dictionary<int, MineralData>();
			// Drops the header row.
			reader.ReadLine();
			while (true)
			{
				string line = reader.ReadLine();
				if (line == null) break;
				string[] values = line.Split(',');
				// Only rows with exactly five fields (index, x, y, z, type) are used; a
				// non-numeric field makes int.Parse throw, and a repeated index makes Add throw.
				if (values.Length != 5)
					continue;
				int index = 0;

				MineralData centerH = new MineralData();
				index = int.Parse(values[0]);
				centerH.x = int.Parse(values[1]);
				centerH.y = int.Parse(values[2]);
				centerH.z = int.Parse(values[3]);
				centerH.Type = int.Parse(values[4]);
				MineralTemp.Add(index, centerH);
			}
			reader.Close();
			g_MineralBaseData.Add(j1, MineralTemp);
		}
	}

	void OnMineralSfx(int px, int py, int pz, bool show)
	{
		// Linear scan by position; only the first mineral at that cell is switched.
		foreach(var item in g_MineralData)
		{
			MineralData data = item.Value;
			if (data.x == px && data.y == py && data.z == pz)
			{
				data.sfxObject.SetActive(show);
				break;
			}
		}
	}

	// 유저가 보는 지형에 광물(채굴후) 추가
	public void AddMineral(Vector3 pos)
	{
		if( g_MineralData == null )
			g_MineralData = new Dictionary<int, MineralData>();

		GameObject goPrefab = ResourcesManager.Load("Sfx/goldtile_point");
		Transform parent = this.transform;
		MineralData mData = new MineralData();
		mData.x = (int)pos.x;
		mData.y = (int)pos.y;
		mData.z = (int)pos.z;
		mData.Type = 102;
		
		// Indexes m_TileHeight directly, so pos must already lie inside the map.
		if (m_TileHeight[mData.z, mData.x] < mData.y)
			m_TileHeight[mData.z, mData.x] = (byte)mData.y;
	
		SetTileData( mData.x, mData.y, mData.z, mData.Type);
		mData.sfxObject = FN.CreateGameObject(parent, goPrefab, new Vector3((float)mData.x, (float)mData.y, (float)mData.z), Vector3.zero, false);
		g_MineralData.Add(g_MineralData.Count, mData);
	}

	// 광물 로드
	public void LoadMineral(short[] GenGroup)
	{
		GameObject goPrefab = ResourcesManager.Load("Sfx/goldtile_point");
		Transform parent = this.transform;
		int index = 0;
		g_MineralData = new Dictionary<int, MineralData>();

		// The map id is zero-padded to two digits, so map 3 reads MapData03.data.
		string path = string.Format("{0}/Asset/Map/MapData{1:00}.data", FN.DataPath, GD.m_MapID);
		if (File.Exists(path))
		{
			StreamReader reader = new StreamReader(path, System.Text.Encoding.Default);
			if (reader != null)
			{
				reader.ReadLine();
				while (true)
				{
					string line = reader.ReadLine();
					if (line == null) break;
					string[] values = line.Split(',');
					if (values.Length != 5)
						continue;

					int mineraltype = 0;
					MineralData mData = new MineralData();
					mineraltype = int.Parse(values[0]);
					mData.x = int.Parse(values[1]);
					mData.y = int.Parse(values[2]);
					mData.z = int.Parse(values[3]);
					mData.Type = int.Parse(values[4]);

					// The height update runs only for cells inside the map; SetTileData does its
					// own bounds check, so it skips out-of-range rows either way.
					if( 0 <= mData.z && mData.z < MAP_HEIGHT && 0 <= mData.x && mData.x < MAP_WIDTH)
					{ 
					if (m_TileHeight[mData.z, mData.x] < mData.y)
						m_TileHeight[mData.z, mData.x] = (byte)mData.y;
					}

					SetTileData(mData.x, mData.y, mData.z , mData.Type);
					mData.sfxObject = FN.CreateGameObject(parent, goPrefab, new Vector3((float)mData.x, (float)mData.y, (float)mData.z), Vector3.zero, false);
					g_MineralData.Add(index, mData);
					index++;

					// Stops reading this file once 100 entries exist.
					if( g_MineralData.Count >= MAX_MINNERDATA )
						break;
				}
				reader.Close();
			}
		}


	foreach (var item in g_MineralPointData)
	{
		MineralDataPoint pData = item.Value;
		
		// GenGroup turns a point's Group into a layout number; 0 means the point spawns nothing,
		// and a number with no loaded layout is skipped.
		if( GenGroup[pData.Group] == 0 )
			continue;
			
		if (!g_MineralBaseData.ContainsKey(GenGroup[pData.Group]))
			continue;

		Dictionary<int, MineralData> BaseMineraldata = g_MineralBaseData[GenGroup[pData.Group]];
			
		foreach (var item2 in BaseMineraldata)
		{
			MineralData mData = item2.Value;
			// Shifts the layout cell by the point's offset, e.g. a layout cell (1,0,2) at point
			// (40,5,60) lands on (41,5,62).
			mData.x += pData.x;
			mData.y += pData.y;
			mData.z += pData.z;

			if( mData.x < 0 ||MAP_WIDTH <= mData.x || mData.z < 0 || MAP_HEIGHT <= mData.z )
				continue;

			SetTileData( mData.x, mData.y, mData.z , mData.Type);
				
			if (m_TileHeight[mData.z, mData.x] < mData.y)
				m_TileHeight[mData.z, mData.x] = (byte)mData.y;

			mData.sfxObject = null;
			// Only types 100 and above get an effect object and an entry in g_MineralData; lower
			// types are written into the map alone.
			if (mData.Type >= 100)
			{
				mData.sfxObject = FN.CreateGameObject(null, goPrefab, new Vector3((float)mData.x, (float)mData.y, (float)mData.z), Vector3.zero, false);
				// Type 104 starts with its effect hidden, the same state DeleteBlock leaves an
				// emptied ore cell in.
				if( mData.Type == 104 )
					mData.sfxObject.SetActive(false);

				g_MineralData.Add(index, mData);
				index++;

				// This count check leaves only the loop over the current group; the outer loop
				// goes on to the next point.
				if( g_MineralData.Count >= MAX_MINNERDATA )
					break;
			}
		}//foreach (var item2 in BaseMineraldata)
	}//foreach (var item in g_MineralPointData)
	}


	public void LoadMineralPoint(string strMapFile)
	{
		// Replaces any earlier point set. Each row is index, x, y, z, group; a repeated index
		// makes Add throw.
		g_MineralPointData = new Dictionary<int, MineralDataPoint>();
		strMapFile = FN.DataPath + strMapFile;
		StreamReader reader = new StreamReader(strMapFile, System.Text.Encoding.Default);
		if (reader != null)
		{

			reader.ReadLine();
			while (true)
			{
				string line = reader.ReadLine();
				if (line == null) break;
				string[] values = line.Split(',');
				if (values.Length != 5)
					continue;

				int pIndex = 0;
				MineralDataPoint pData = new MineralDataPoint();
				pIndex = int.Parse(values[0]);
				pData.x = int.Parse(values[1]);
				pData.y = int.Parse(values[2]);
				pData.z = int.Parse(values[3]);
				pData.Group = int.Parse(values[4]);

				g_MineralPointData.Add(pIndex, pData);
			}
			reader.Close();
		}
	}

	/// <summary>
	/// Truncates each coordinate, so (3.9, 1.2, 7.0) matches the mineral at (3, 1, 7); returns -1
	/// when no mineral is found.
	/// </summary>
	public int GetMineralIdx(Vector3 pos)
	{
		int px = (int)pos.x;
		int py = (int)pos.y;
		int pz = (int)pos.z;

		foreach(var item in g_MineralData)
		{
			MineralData data = item.Value;
			if (data.x == px && data.y == py && data.z == pz)
			{
				return item.Key;
			}
		}
		return -1;
	}

	public MineralData GetMineralPos(int idx)
	{
		// An unknown index yields a new zeroed entry rather than throwing.
		if (!g_MineralData.ContainsKey(idx))
			return new MineralData() { x = 0, y = 0, z = 0 };

		return g_MineralData[idx];
	}

	// 지형 리빌드
	public void RebildTile()
	{
		// Forces every chunk to rebuild, unlike RebuildCheck, which only marks the chunks around
		// one cell.
		for (int z = 0; z < FN.CHUNKCOUNT_XY; ++z)
		{
			for (int x = 0; x < FN.CHUNKCOUNT_XY; ++x)
			{
				m_pChunk[z, x].Rebuild();
			}
		}
	}

	// 맵파일 로드(생성된 지형)
	public void LoadMap(string strMapFile)
	{
		string strSrcFile = string.Empty;
		strSrcFile = FN.DataPath + strMapFile;

		FileInfo fi = new FileInfo(strSrcFile);
		if (!fi.Exists)
		{
			return;
		}

		FileStream fs = new FileStream(strSrcFile, FileMode.Open, FileAccess.Read);
		if (fs == null)
		{
			return;
		}
		BinaryReader br = new BinaryReader(fs);
		// Layout after the two Int32 sizes: five planes of width×height bytes each (surface
		// height, right-layer height, left-layer height, tile type, option height), row-major with
		// index z*width+x, then an Int32 object count and one UInt32 per object.
		int dwCount = (int)(fi.Length / 4);
		MAP_WIDTH = br.ReadInt32();
		MAP_HEIGHT = br.ReadInt32();

		// Fresh arrays already hold zero; this loop resets them and, more importantly, marks every
		// column walkable.
		m_MapData = new short[MAP_HEIGHT, MAX_HEIGHT, MAP_WIDTH];
		m_MapStratum = new short[MAP_HEIGHT, MAX_HEIGHT, MAP_WIDTH];
		m_MapMoveData = new bool[MAP_HEIGHT, MAP_WIDTH];
		for (int x = 0; x < MAP_WIDTH; x++)
		{
			for (int z = 0; z < MAP_HEIGHT; z++)
			{
				for (int y = 0; y < MAX_HEIGHT; y++)
				{
					m_MapData[z, y, x] = 0;
					m_MapStratum[z, y, x] = 0;
				}
				m_MapMoveData[z, x] = true;
			}
		}

		m_TileHeight = new byte[MAP_HEIGHT, MAP_WIDTH];

		byte[] TileHeight = new byte[MAP_HEIGHT * MAP_WIDTH];
		byte[] TileRStrHeight = new byte[MAP_HEIGHT * MAP_WIDTH];
		byte[] TileLStrHeight = new byte[MAP_HEIGHT * MAP_WIDTH];
		byte[] TileTile = new byte[MAP_HEIGHT * MAP_WIDTH];
		byte[] TileOption = new byte[MAP_HEIGHT * MAP_WIDTH];

		br.Read(TileHeight, 0, MAP_WIDTH * MAP_HEIGHT);
		br.Read(TileRStrHeight, 0, MAP_WIDTH * MAP_HEIGHT);
		br.Read(TileLStrHeight, 0, MAP_WIDTH * MAP_HEIGHT);
		br.Read(TileTile, 0, MAP_WIDTH * MAP_HEIGHT);
		br.Read(TileOption, 0, MAP_WIDTH * MAP_HEIGHT);

		for (int z = 0; z < MAP_HEIGHT; z++)
		{
			for (int x = 0; x < MAP_WIDTH; x++)
			{
				int height = TileHeight[z * MAP_WIDTH + x];
				int optHeight = TileOption[z * MAP_WIDTH + x];
				int dataTile = TileTile[z * MAP_WIDTH + x];

				m_TileHeight[z, x] = (byte)height;
				// A zero tile type leaves the whole column empty.
				if (dataTile == 0)
				{
					m_MapData[z, height, x] = (short)dataTile;
					continue;
				}

				STRUCT_TILEDATA tData = DataManager.Inst().GetTileData(dataTile);

				// Fills a column, e.g. height 6, option 1, right layer 3, left layer 0, tile T:
				// cells 0–1 get 99, 2–3 get T with layer 2, 4–5 get the tile's sub-object with
				// layer 0, and cell 6 keeps T. If the option height reaches the surface, the 99
				// loop overwrites the surface cell too.
				m_MapData[z, height, x] = (short)dataTile;
				for( int n = 0 ; n <= optHeight; n++ )
				{
					m_MapData[z, n, x] = 99;
				}
				for (int n = optHeight+1; n < height; n++)
				{
					// The right layer takes precedence: a cell at or below it gets layer 2 even
					// when it is also at or above the left layer.
					if (TileRStrHeight[z * MAP_WIDTH + x] != 0 && n <= TileRStrHeight[z * MAP_WIDTH + x])
					{
						m_MapStratum[z, n, x] = 2;
						m_MapData[z, n, x] = (short)dataTile;
					}
					else if (TileLStrHeight[z * MAP_WIDTH + x] != 0 && n >= TileLStrHeight[z * MAP_WIDTH + x])
					{
						m_MapStratum[z, n, x] = 1;
						m_MapData[z, n, x] = (short)dataTile;
					}
					else
					{
						m_MapStratum[z, n, x] = 0;
						m_MapData[z, n, x] = (short)tData.nSubObjNo;
					}
				}
			}
		} // Map Tile

		int imaxObj = br.ReadInt32();
		for (int imap = 0; imap < imaxObj; imap++)
		{
			// Bits 24–31 hold x, 16–23 the z row, 10–15 the height and 0–7 the type; bits 8–9 are
			// ignored. For example 0x0A051C03 gives x 10, row 5, height 7, type 3.
			uint castData = br.ReadUInt32();
			int objPosx = (int)(castData >> 24) & 0xff;
			int objPosy = (int)(castData >> 16) & 0xff;
			int objPosz = (int)(castData >> 10) & 0x3f;
			short ObjType = (short)(castData & 0xff);

			// Masking keeps every field non-negative, so only the upper bounds need checking.
			if (objPosx < 0 || MAP_WIDTH <= objPosx || objPosy < 0 || MAP_HEIGHT <= objPosy || MAX_HEIGHT <= objPosz)
				continue;

			m_MapStratum[objPosy, objPosz, objPosx] = 0;

			// Type 98 clears its cell without touching the surface height; any other type may
			// raise it.
			if (ObjType == 98)
			{
				m_MapData[objPosy, objPosz, objPosx] = 0;
			}
			else
			{
				if (m_TileHeight[objPosy, objPosx] < objPosz)
					m_TileHeight[objPosy, objPosx] = (byte)objPosz;

				m_MapData[objPosy, objPosz, objPosx] = ObjType;
			}
		}

		for (int x = 0; x < MAP_WIDTH; ++x)
		{
			for (int z = 0; z < MAP_HEIGHT; ++z)
			{
				for (int y = 0; y < MAX_HEIGHT; ++y)
				{
					// Any column holding NOTMOVE_TYPE or 98 becomes unwalkable. The column is then
					// raised to 10 above the tallest of itself and its 3×3 neighbours, capped at
					// MAX_HEIGHT, and filled with NOTMOVE_TYPE. For example, heights 5 and a
					// neighbour at 8 give 18.
					if (m_MapData[z, y, x] == NOTMOVE_TYPE || m_MapData[z, y, x] == 98)
					{
						m_MapMoveData[z, x] = false;

						int height = m_TileHeight[z, x];
						// Despite their names, zScan walks x and xScan walks z.
						for(int zScan = x-1 ; zScan <= x+1 ; zScan++)
							for (int xScan = z - 1; xScan <= z + 1; xScan++)
							{
								if (zScan < 0 || MAP_WIDTH <= zScan || xScan < 0 || MAP_HEIGHT <= xScan)
									continue;

								// Skips neighbours whose base cell is already NOTMOVE_TYPE, such
								// as columns this pass has already raised; otherwise each raise
								// would feed the next.
								if (m_MapData[xScan, 0, zScan] == NOTMOVE_TYPE)
									continue;

								height = Mathf.Max(height, m_TileHeight[xScan, zScan]);
							}

						height += 10;
						height = Mathf.Min(MAX_HEIGHT, height);
						for (int yScan = 0; yScan < height; ++yScan)
						{
							m_MapData[z, yScan, x] = (short)NOTMOVE_TYPE;
						}
						m_TileHeight[z, x] = (byte)height;
						// One match is enough for the column, so the height loop stops.
						break;
					}
				}
			}
		}
		br.Close(); fs.Close();
	}

	// 캐릭터가 이동 가능한 위치를 판별
	public bool IsMoveGround(Vector3 pos)
	{
		int nx = 0; int ny = 0; int nz = 0;
		// Adding 0.5 before truncating rounds non-negative coordinates to the nearest cell, e.g.
		// 3.6 becomes 4. Negative values truncate toward zero, so -0.7 lands on cell 0.
		nx = (int)(pos.x + 0.5f);
		nz = (int)(pos.z + 0.5f);
		ny = (int)(pos.y + 0.5f);		// 현재 좌표 변경이 안되므로 이런 식으로 처리한다.
		// A two-cell border on x and z counts as blocked, as does height 0.
		if (nx <= 1 || nx >= MAP_WIDTH - 2 || ny <= 0 || ny >= MAX_HEIGHT || nz <= 1 || nz >= MAP_HEIGHT - 2)
		{
			return false;
		}

		if (!m_MapMoveData[nz, nx])
			return false;

		if (m_MapData[nz, ny, nx] == NOTMOVE_TYPE)
			return false;

		return true;
	}

	public bool IsGround(Vector3 pos)
	{
		int nx = 0; int ny = 0; int nz = 0;
		nx = (int)(pos.x + 0.5f);
		nz = (int)(pos.z + 0.5f);
		// Height uses a 0.25 bias, so y 2.8 checks cell 3 but y 2.7 checks cell 2.
		ny = (int)(pos.y + 0.25f);
		if (nx <= 1 || nx >= MAP_WIDTH || ny <= 0 || ny >= MAX_HEIGHT || nz <= 1 || nz >= MAP_HEIGHT)
		{
			return false;
		}
		if (m_MapData[nz, ny, nx] == 0) return false;
		return true;
	}

	public void SetRegenTileData(int x, int y, int z, int type, int regentime)
	{
		if (x < 0 || x >= MAP_WIDTH || y < 0 || y >= MAX_HEIGHT || z < 0 || z >= MAP_HEIGHT)
			return;
		// Cells holding 99 (the base fill from LoadMap) can never be overwritten here or in
		// SetTileData.
		if (m_MapData[z, y, x] == 99)
			return;
		m_MapData[z, y, x] = (short)type;

		// Only types 104–107 are tracked for regrowth; a second call for the same cell replaces
		// its entry instead of adding another.
		if (type >= 104 && type <= 107)
		{
			RegenMineralData rmd = new RegenMineralData();
			rmd.x = x;
			rmd.y = y;
			rmd.z = z;
			rmd.Type = type;
			rmd.RegenTime = regentime;

			for (int i = 0; i < m_RegenMineralData.Count; i++)
			{
				RegenMineralData d = m_RegenMineralData[i];
				if (d.x == x && d.y == y && d.z == z)
				{
					m_RegenMineralData[i] = rmd;
					return;
				}
			}

			m_RegenMineralData.Add(rmd);
		}
	}

	// 타일 값(0 is 비어있음)
	public void SetTileData(int x, int y, int z, int type)
	{
		if (x < 0 || x >= MAP_WIDTH || y < 0 || y >= MAX_HEIGHT || z < 0 || z >= MAP_HEIGHT)
			return;
		if (m_MapData[z, y, x] == 99)
			return;

		m_MapData[z, y, x] = (short)type;

		// Marks the owning chunk, and any neighbour sharing an edge, for rebuild.
		RebuildCheck(x, y, z);
	}

	public int GetTileHeight(int x, int z)
	{
		if (x >= MAP_WIDTH || z >= MAP_HEIGHT || x < 0 || z < 0 )
			return 0;

		return m_TileHeight[z, x];
	}
	public float GetGroundHeight(Vector3 pos)
	{
		int nx = 0; int ny = 0; int nz = 0;
		nx = (int)(pos.x + 0.5f);
		nz = (int)(pos.z + 0.5f);
		ny = (int)(pos.y + 0.5f);
		if (nx < 0 || nx >= MAP_WIDTH || ny <= 0 || ny >= MAX_HEIGHT || nz < 0 || nz >= MAP_HEIGHT)
		{
			return MAX_HEIGHT;
		}
		// Scans down from the rounded height to cell 1 and returns the first non-empty cell plus
		// 0.5; GetTileData treats NOTMOVE_TYPE as empty. Outside the map it returns MAX_HEIGHT,
		// and an empty column returns 0.
		for (int n = ny; n > 0; n--)
		{
			if (GetTileData(nx, n, nz) != 0)
				return n + 0.5f;
		}
		return 0;
	}

	public void Start()
	{
		// Creates one Chunk object for each slot of the CHUNKCOUNT_XY × CHUNKCOUNT_XY grid;
		// RebuildCheck and RebildTile index this array, so they need Start to have run.
		m_TileObjectMesh = new Mesh[200];

		// 클러스터 만들기
		m_pChunk = new Chunk[FN.CHUNKCOUNT_XY, FN.CHUNKCOUNT_XY];
		for (int z = 0; z < FN.CHUNKCOUNT_XY; ++z)
		{
			for (int x = 0; x < FN.CHUNKCOUNT_XY; ++x)
			{
				GameObject go = new GameObject();
				go.name = string.Format("Chunk[{0},{1}]",z,x);
				Chunk pChunk = go.AddComponent<Chunk>();

				m_pChunk[z, x] = pChunk;
			}
		}

		m_CubeCornerMesh = new Mesh[4];
		GameObject target = null;
		MeshFilter filter = null;
		target = ResourcesManager.Load("Cube/CubeCornerLeft");
		filter = target.GetComponent<MeshFilter>();
		m_CubeCornerMesh[0] = filter.sharedMesh;

		target = ResourcesManager.Load("Cube/CubeCornerRight");
		filter = target.GetComponent<MeshFilter>();
		m_CubeCornerMesh[1] = filter.sharedMesh;

		target = ResourcesManager.Load("Cube/CubeCornerBack");
		filter = target.GetComponent<MeshFilter>();
		m_CubeCornerMesh[2] = filter.sharedMesh;

		target = ResourcesManager.Load("Cube/CubeCornerFront");
		filter = target.GetComponent<MeshFilter>();
		m_CubeCornerMesh[3] = filter.sharedMesh;
		// The renderer comes from the front-corner prefab only; GetCubeCornerMeshRedner returns it
		// whichever mesh is chosen.
		m_CubeCornerRender = target.GetComponent<MeshRenderer>();

	}
	public static float Noise(int x, int y, int seed, float frequency, float amplitude)
	{
		// The seed shifts the sample point, so different seeds read different parts of the same
		// noise field.
		return Mathf.PerlinNoise((seed + x) * frequency, (seed + y) * frequency) * amplitude;
}

	public static int Octave(int x, int y, int seed, float frequency, float amplitude, int n)
	{
		int result = 0;
		for (int i = 1; i <= n; i++)
		{
			// Layer i samples at frequency/(2i) with amplitude ×2i; with n 2 the layers use f/2 at
			// 2a and f/4 at 4a. Each layer is rounded before being summed.
			result += Mathf.RoundToInt(Noise(x, y, seed, frequency / (i * 2), amplitude * (i * 2)));
		}
		return result;
	}


	// 타일 데이터로 텍스쳐 얻기
	public Texture GetTileObjectTexture( int stratum, int type)
	{
		STRUCT_TILEDATA pData = DataManager.Inst().GetTileData(type);
		Texture texture = ResourcesManager.LoadTexture(string.Format("Cube/{0}", pData.Texture[stratum, 0]));
		return texture;
	}

	public Mesh GetTileObjectMesh(int type)
	{
		return m_TileObjectMesh[1];
	}

	public int VoxelPredictAt( int x, int y, int z, int center)
	{
		// Out-of-map and out-of-height neighbours return 1 and count as solid, so map edges never
		// expose a face.
		if (x < 0 || x >= MAP_WIDTH || z < 0 || z >= MAP_HEIGHT)
			return 1;
		if (y <= 0 || y >= MAX_HEIGHT)
			return 1;
		// Compares only the low byte of the stored value.
		int type = m_MapData[z, y, x] & 0xff;
		// A neighbour of the centre's own type counts as solid, so faces between two water cells
		// are not exposed.
		if (center == type)
			return type;
		if (type == WATER_TYPE || type == NOTMOVE_TYPE)
			return 0;
		return type;
	}

	public int VoxelPredictOcclusionAt(int x, int y, int z)
	{
		// Bits: 1 front (z+1), 2 back, 4 left (x-1), 8 right, 16 up, 32 down; a bit is set when
		// that neighbour reads as 0. A solid block with air above and an empty cell in front
		// returns 1|16 = 17.
		int occlusion = 0;

		int center = GetTileDataChunk(x, y, z);
		int front = VoxelPredictAt(x, y, z + 1, center);
		if (front == 0)
			occlusion |= 1 << 0;

		int back = VoxelPredictAt(x, y, z - 1, center);
		if (back == 0)
			occlusion |= 1 << 1;

		int left = VoxelPredictAt(x - 1, y, z, center);
		if (left == 0)
			occlusion |= 1 << 2;

		int right = VoxelPredictAt(x + 1, y, z, center);
		if (right == 0)
			occlusion |= 1 << 3;

		int up = VoxelPredictAt(x, y + 1, z, center);
		if (up == 0)
			occlusion |= 1 << 4;

		int down = VoxelPredictAt(x, y - 1, z, center);
		if (down == 0)
			occlusion |= 1 << 5;

		return occlusion;
	}

	public int VoxelPredictOcclusionAt(Vector3 pos)
	{
		return VoxelPredictOcclusionAt(
			Mathf.RoundToInt(pos.x),
			Mathf.RoundToInt(pos.y),
			Mathf.RoundToInt(pos.z)
		);
	}

	// 타일 정보를 얻어옴
	public short GetTileDataChunk(int x, int y, int z)
	{
		if (x < 0 || x >= MAP_WIDTH || y <= 0 || y >= MAX_HEIGHT || z < 0 || z >= MAP_HEIGHT)
			return 0;// MapData타일 값의 0이 비어있음

		short retTile = m_MapData[z, y, x];
		return retTile;
	}

	public short GetTileData(int x, int y, int z)
	{
		if (x < 0 || x >= MAP_WIDTH || y <= 0 || y >= MAX_HEIGHT || z < 0 || z >= MAP_HEIGHT)
			return 0;// MapData타일 값의 0이 비어있음

		short retTile = m_MapData[z, y, x];

		if (retTile == NOTMOVE_TYPE) return 0;
		return retTile;
	}

	// 물체크
	public bool IsWater(Vector3 pos)
	{
		int nx = 0; int ny = 0; int nz = 0;
		nx = (int)(pos.x + 0.5f);
		nz = (int)(pos.z + 0.5f);
		ny = (int)(pos.y + 0.5f);
		if (nx < 0 || nx >= MAP_WIDTH || ny <= 0 || ny >= MAX_HEIGHT || nz < 0 || nz >= MAP_HEIGHT)
			return false;

		if (m_MapData[nz, ny, nx] == WATER_TYPE)
			return true;
		return false;
	}

	public short IsinTile(Vector3 pos)
	{
		int nx = 0; int ny = 0; int nz = 0;
		nx = (int)(pos.x + 0.5f);
		nz = (int)(pos.z + 0.5f);
		ny = (int)(pos.y + 0.5f);
		if (nx < 0 || nx >= MAP_WIDTH || ny <= 0 || ny >= MAX_HEIGHT || nz < 0 || nz >= MAP_HEIGHT)
			return 0;
		short MapdataTile = m_MapData[nz, ny, nx];
		if (MapdataTile == WATER_TYPE || MapdataTile == NOTMOVE_TYPE)
			return 0;
		return MapdataTile;
	}
	public short CheckTileData(int x, int y, int z)
	{
		if (x < 0 || x >= MAP_WIDTH || y <= 0 || y >= MAX_HEIGHT || z < 0 || z >= MAP_HEIGHT)
			return 0;
		short MapdataTile = m_MapData[z, y, x];

		short type = 0;
		if (MapdataTile == WATER_TYPE || MapdataTile == NOTMOVE_TYPE)
			type = 0;
		else
			type = MapdataTile;
		return type;
	}

	public Mesh GetCubeCornerMesh(int Around)
	{
		string strMesh = string.Empty;
		// The lowest of the four bits wins, so Around 6 returns the right-corner mesh; null when
		// none of them is set.
		if ((Around & 1) != 0)
		{
			return m_CubeCornerMesh[0];
		}
		else if ((Around & 2) != 0)
		{
			return m_CubeCornerMesh[1];
		}
		else if ((Around & 4) != 0)
		{
			return m_CubeCornerMesh[2];
		}
		else if ((Around & 8) != 0)
		{
			return m_CubeCornerMesh[3];
		}
		return null;
	}
	public MeshRenderer GetCubeCornerMeshRedner()
	{
		return m_CubeCornerRender;
	}

	// 클릭 가능한 이동 타일
	public bool IsTileMove(Vector3 pos)
	{
		int nx = 0; int ny = 0; int nz = 0;
		nx = (int)(pos.x + 0.5f);
		nz = (int)(pos.z + 0.5f);
		ny = (int)(pos.y + 0.5f);
		if (nx < 0 || nx >= MAP_WIDTH || ny <= 0 || ny >= MAX_HEIGHT || nz < 0 || nz >= MAP_HEIGHT)
			return false;

		short currenttile = CheckTileData(nx, ny, nz);
		short uptile = CheckTileData(nx, ny + 1, nz);
		short up2tile = CheckTileData(nx, ny + 2, nz);

		// True when the cell and the one above are open, or when the two cells above are open;
		// water and NOTMOVE_TYPE count as open. A solid cell with two open cells above passes
		// through the second test.
		if ( (currenttile == 0 && uptile == 0 ) || (uptile == 0 && up2tile == 0 ))
			return true;


		return false;
	}

	public short GetTileValue(Vector3 pos)
	{
		int nx = 0; int ny = 0; int nz = 0;
		nx = (int)(pos.x + 0.5f);
		nz = (int)(pos.z + 0.5f);
		ny = (int)(pos.y + 0.5f);

		// Reads the cell one above the rounded position.
		return GetTileData(nx, ny+1, nz);
	}

	public short GetTileStratum(int x, int y, int z)
	{
		// With the tile option off every cell reports layer 0.
		if (!GD.OPTION_TILE)
			return 0;

		if (x < 0 || x >= MAP_WIDTH || y <= 0 || y >= MAX_HEIGHT || z < 0 || z >= MAP_HEIGHT)
			return 0;

		return m_MapStratum[z, y, x];
	}

	public List<Vector3> DirectNeighborPositions( Vector3 center)
	{
		List<Vector3> list = new List<Vector3>();
		list.Add(center + Vector3.forward);
		list.Add(center + Vector3.back);
		list.Add(center + Vector3.left);
		list.Add(center + Vector3.right);
		list.Add(center + Vector3.up);
		list.Add(center + Vector3.down);
		return list;
	}
	public void CheckAllGroud()
	{
		// Steps over the map one chunk at a time and gives each chunk slot its origin. Slots wrap
		// modulo CHUNKCOUNT_XY, so on a map wider than the grid a later origin overwrites an
		// earlier one in the same slot.
		for (int z = 0; z < MAP_HEIGHT; z += FN.CHUNKSIZE_XY)
		{
			for (int x = 0; x < MAP_WIDTH; x += FN.CHUNKSIZE_XY)
			{
				int gridX = (x / FN.CHUNKSIZE_XY) % FN.CHUNKCOUNT_XY;
				int gridZ = (z / FN.CHUNKSIZE_XY) % FN.CHUNKCOUNT_XY;
				m_pChunk[gridZ, gridX].SetChunkInfo(x, z);
			}
		}
	}

	private void CehckGroud( int x, int z)
	{
		// The window is safe while x and z stay within ViewDist of its edges. The first call, with
		// min 1000 and max -1000, gives an inner range of 1036 to -1036, which contains nothing,
		// so the window is recomputed around the position.
		int nViewMinGridX = m_MinGridX + m_ViewDist;
		if (nViewMinGridX < 0) nViewMinGridX = 0;
		int nViewMinGridZ = m_MinGridZ + m_ViewDist;
		if (nViewMinGridZ < 0) nViewMinGridZ = 0;
		int nMAXDIST = (FN.CHUNKCOUNT_XY * FN.CHUNKSIZE_XY);
		int nViewMaxGridX = m_MaxGridX - m_ViewDist;
		int nViewMaxGridZ = m_MaxGridZ - m_ViewDist;

		if( nViewMinGridX <= x && x <= nViewMaxGridX  && nViewMinGridZ <=z && z <= nViewMaxGridZ )
			return;
		int nCenterGrixX = x / FN.CHUNKSIZE_XY;
		int nCenterGrixZ = z / FN.CHUNKSIZE_XY;
		// Moves the window so it reaches at least ViewDist past the position, in whole chunks; the
		// window spans CHUNKCOUNT_XY chunks.
		int checkRange = (m_ViewDist / FN.CHUNKSIZE_XY)+1;
		if( nViewMinGridX > x )
		{
			m_MinGridX = (nCenterGrixX - checkRange) * FN.CHUNKSIZE_XY;
			m_MaxGridX = nMAXDIST;
		}
		else if( nViewMaxGridX <= x )
		{
			m_MaxGridX = (nCenterGrixX + checkRange)  * FN.CHUNKSIZE_XY;
			m_MinGridX = m_MaxGridX - nMAXDIST;
		}
		if( nViewMinGridZ > z )
		{
			m_MinGridZ = (nCenterGrixZ - checkRange) * FN.CHUNKSIZE_XY;
			m_MaxGridZ = m_MinGridZ + nMAXDIST;
		}
		else if( nViewMaxGridZ <= z )
		{
			m_MaxGridZ = (nCenterGrixZ + checkRange) * FN.CHUNKSIZE_XY;
			m_MinGridZ = m_MaxGridZ - nMAXDIST;
		}

		int nMinZ = m_MinGridZ;
		if (nMinZ < 0) nMinZ = 0;
		for (int zScan = nMinZ; zScan < m_MaxGridZ; zScan += FN.CHUNKSIZE_XY)
		{
			int nMinx = m_MinGridX;
			if (nMinx < 0) nMinx = 0;
			for (int xScan = nMinx; xScan < m_MaxGridX; xScan += FN.CHUNKSIZE_XY)
			{
				// The modulo lets the slots be reused as the window slides; each slot is pointed
				// at its new origin.
				int gridX = (xScan / FN.CHUNKSIZE_XY) % FN.CHUNKCOUNT_XY;
				int gridZ = (zScan / FN.CHUNKSIZE_XY) % FN.CHUNKCOUNT_XY;
				m_pChunk[gridZ, gridX].SetChunkInfo(xScan, zScan);
			}
		}
	}
	public void RebuildCheck(int x, int y, int z)
	{
		// Chunk slot of the cell. A cell on a chunk edge also marks the neighbour across that
		// edge, so the shared faces are rebuilt. For example, x = 2×CHUNKSIZE_XY sits at offset 0
		// of chunk 2 and marks chunk 1 as well.
		int nGridX = x / FN.CHUNKSIZE_XY % FN.CHUNKCOUNT_XY;
		int nGridZ = z / FN.CHUNKSIZE_XY % FN.CHUNKCOUNT_XY;
		m_pChunk[nGridZ, nGridX].SetRebuild();

		int ptX = x % FN.CHUNKSIZE_XY;
		int ptZ = z % FN.CHUNKSIZE_XY;
		if (ptX == 0)
		{
			if (nGridX > 0)
			{
				m_pChunk[nGridZ, nGridX - 1].SetRebuild();

				if (ptZ == 0 && nGridZ > 0)
				{
					m_pChunk[nGridZ - 1, nGridX - 1].SetRebuild();
					m_pChunk[nGridZ - 1, nGridX].SetRebuild();
				}
				else if (ptZ == FN.CHUNKSIZE_XY - 1 && nGridZ < FN.CHUNKCOUNT_XY - 1)
				{
					m_pChunk[nGridZ + 1, nGridX - 1].SetRebuild();
					m_pChunk[nGridZ + 1, nGridX].SetRebuild();
				}
			}
		}
		else if (ptX == FN.CHUNKSIZE_XY - 1)
		{
			if (nGridX < FN.CHUNKCOUNT_XY - 1)
			{
				m_pChunk[nGridZ, nGridX + 1].SetRebuild();

				if (ptZ == 0 && nGridZ > 0)
				{
					m_pChunk[nGridZ - 1, nGridX + 1].SetRebuild();
					m_pChunk[nGridZ - 1, nGridX].SetRebuild();
				}
			}
		}
		else if (ptZ == 0)
		{
			if (nGridZ > 0)
			{
				m_pChunk[nGridZ - 1, nGridX].SetRebuild();
			}
		}
		else if (ptZ == FN.CHUNKSIZE_XY - 1)
		{
			if( nGridZ < FN.CHUNKCOUNT_XY -1)
				m_pChunk[nGridZ + 1, nGridX].SetRebuild();
		}
	}

	public void DeleteBlock(int x, int y, int z)
	{
		if (x < 0 || x >= MAP_WIDTH || y < 0 || y >= MAX_HEIGHT || z < 0 || z >= MAP_HEIGHT)
			return;

		short curTile = m_MapData[z, y, x];
		// Cells holding 99 or 104 cannot be removed.
		if (curTile == 99 || curTile == 104)
			return;

		// 임시 광물(자원) 체굴구조
		if (curTile >= 105 && curTile <= 107)
		{
			// Ore types 105–107 are not cleared: they drop to 104 and start a regrowth timer
			// stamped with the current war-time offset.
			m_MapData[z, y, x] = 104;
			
			int restime = (int)(GD.m_WarTime - FN.ServerTick);
			SetRegenTileData(x, y, z, m_MapData[z, y, x], restime);
		}
		else
            m_MapData[z, y, x] = 0;

		RebuildCheck(x, y, z);

		// 광물형태 변경시 Sfx 보여짐 제어
		if (curTile >= 100)
		{			
			OnMineralSfx(x, y, z, false);
		}
	}

	public void Timer1Sec()
	{
		// Uses the same formula as DeleteBlock, so gaptime measures how far the clock has moved
		// since the cell was mined or last grew.
		int nowtime = (int)(GD.m_WarTime - FN.ServerTick);

		for (int i = 0; i < m_RegenMineralData.Count; i++)
		{
			RegenMineralData d = m_RegenMineralData[i];
			// Type 107 is the last stage; the entry stays in the list but no longer changes.
			if (d.Type >= 107)
				continue;

			int gaptime = d.RegenTime - nowtime;
			if (gaptime >= FN.MINERAL_REGEN_TIME)
			{
				// Each full MINERAL_REGEN_TIME step raises the type by one, e.g. 104 to 105. The
				// stored time then shifts by one step, so the next stage needs another full
				// period.
				d.Type++;
				SetTileData(d.x, d.y, d.z, d.Type);
				d.RegenTime -= FN.MINERAL_REGEN_TIME;				
				m_RegenMineralData[i] = d;

				// 광물이 생성되면 sfx 보여짐 설정
				OnMineralSfx(d.x, d.y, d.z, true);
			}
		}
	}

	private void FixedUpdate()
	{
	}

	// Update is called once per frame
	void Update() 
	{
	}

	private void OnValidate()
	{
		// Keeps the thresholds in strictly falling order in the Inspector: with top 30 and
		// snowThresh 40, snow becomes 29; a dirt value of 7 stays 7; and each lower level is
		// clamped to one below the level above it.
		snowThresh = Mathf.Min(top - 1, snowThresh);
		dirtThresh = Mathf.Min(snowThresh - 1, dirtThresh);
		sandThresh = Mathf.Min(dirtThresh - 1, sandThresh);
		waterThresh = Mathf.Min(sandThresh - 1, waterThresh);
		bottom = Mathf.Min(waterThresh - 1, bottom);
	}

	public static WorldGeneraterManager Inst()
	{
		return m_Instance;
	}

	void Awake()
	{
		m_Instance = this;
	}
}

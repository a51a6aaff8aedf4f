/*
 * Builds and shows the meshes for one square block of the voxel world, and hides them when the
 * camera is far away or faces away from it. SetChunkInfo sets the chunk's area and builds it
 * straight away. SetRebuild only sets a flag, and Update rebuilds on its next frame. Each build
 * scans every column from its height down to 0 and asks WorldGeneraterManager and DataManager
 * about each visible cell. It then adds geometry to TileData components, shared per mesh or
 * texture key and kept in m_MeshData. Every frame, Update tests the chunk's four corners against
 * the camera's XZ position and heading and switches the renderers only when the result changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class Chunk : MonoBehaviour
{
	/// <summary>
	/// Both start at -1, so the first SetChunkInfo call passes its "same start" early return,
	/// unless it is also given -1.
	/// </summary>
	public int m_nStartX = -1;
	public int m_nStartY = -1;
	
	/// <summary>
	/// Exclusive ends, always start + FN.CHUNKSIZE_XY. The Y pair holds world Z, not height.
	/// </summary>
	int m_nEndX;
	int m_nEndY;

	Transform m_RootTrans;
	
	/// <summary>
	/// Keys are an object name, a texture path, or a texture path plus "_Corner". Each value is a
	/// TileData on its own child GameObject. Entries are never removed here; every build calls
	/// ReSet on them and refills them.
	/// </summary>
	Dictionary<string, TileData> m_MeshData;

	/// <summary>
	/// Several SetRebuild calls in one frame lead to a single Rebuild in the next Update.
	/// </summary>
	bool m_Rebuild;
	
	Renderer[] _renderers;
	public int RenderCnt;
	Transform m_Tran;
	Transform m_CamTran;

	/// <summary>
	/// Distance to the first corner that passed the visibility test. It keeps its old value while
	/// the chunk is hidden.
	/// </summary>
	public float m_dist;
	
	/// <summary>
	/// The four XZ corners of the chunk. It stays null until SetChunkInfo runs, and Update skips
	/// its camera test until then.
	/// </summary>
	Vector2[] m_RectPos;
	/// <summary>
	/// The last visibility pushed to the TileData entries, so SetRander is called only when this
	/// changes.
	/// </summary>
	bool Incam = true;
	
	public Chunk()
	{
	}

	public void SetRebuild()
	{
		m_Rebuild = true;
	}

	/// <summary>
	/// Clears every TileData, fills them again from the world data over [start, end) in X and Z,
	/// then builds each mesh. It uses the same scan as SetChunkInfo, but it does not touch
	/// visibility; Update sets that afterwards.
	/// </summary>
	public void Rebuild()
	{
		TileData Data = null; 

		foreach (KeyValuePair<string, TileData> pair in m_MeshData)
		{
			TileData SingleData = pair.Value;
			// Without this ReSet, geometry from the last build would pile up with the new
			// geometry.
			SingleData.ReSet();
		}
		
		for(int x = m_nStartX; x < m_nEndX; x++)
		{
			for(int z = m_nStartY; z < m_nEndY; z++)
			{
				int mapHeight = WorldGeneraterManager.Inst().GetTileHeight(x, z);
				// Walks down from the column's surface height to 0 inclusive, so each column costs
				// height+1 lookups.
				for (int y = mapHeight; y >= 0; y--)
				{					
					int Occlusion = WorldGeneraterManager.Inst().VoxelPredictOcclusionAt(x, y, z);
					
					// A zero occlusion mask means no face is set, and the cell is skipped before
					// any other lookup.
					if (Occlusion != 0)
					{
						short type =  WorldGeneraterManager.Inst().GetTileDataChunk(x, y, z);

						// Type 0 adds nothing.
						if (type == 0) continue;
						
						int tile =  WorldGeneraterManager.Inst().GetTileStratum(x, y, z);

						// nChunk picks the path. 0 places a whole object, 1 adds per-face quads
						// plus optional corners, and 2 adds per-face quads through AddMeshSingel.
						// Other values add nothing.
						STRUCT_TILEDATA TileData = DataManager.Inst().GetTileData(type);
						
						//mesh
						if(TileData.nChunk == 0)
						{
							if (!m_MeshData.ContainsKey(TileData.ObjData))
							{
								GameObject MeshObj = new GameObject();
								MeshObj.name = string.Format("TileData_[{0}]", TileData.ObjData);
								MeshObj.layer = FN.LAYER_TILEDATA;
								
								MeshObj.transform.parent = m_RootTrans;
								Data = MeshObj.AddComponent<global::TileData>();

								m_MeshData.Add(TileData.ObjData, Data);
								
								Data.InitMesh(TileData.ObjData, type);

								// A new entry is ReSet right after Init, so it starts empty, like
								// the reused ones.
								Data.ReSet();
							}
							else
							{
								Data = m_MeshData[TileData.ObjData];
							}
													
							Data.AddMesh(new Vector3(x, y, z));
						}
						else if(TileData.nChunk == 1) //for block
						{				
							int d = 0;
							// Bits 0 to 5 of Occlusion each mark a face. For example, Occlusion
							// 0b010001 adds only faces 0 and 4.
							for(int i = 0; i < 6; i++)
							{
								d = 1 << i;
								
								if( (Occlusion & d) == 0)
									continue;	
								
								// The texture depends on both the stratum and the face, so one
								// cell can feed up to six different entries.
								string buildTexPath = TileData.Texture[tile, i];
								
								if (!m_MeshData.ContainsKey(buildTexPath))
								{
									GameObject MeshObj = new GameObject();
									MeshObj.name = string.Format("TileData_Tex[{0}]", buildTexPath);	//유니티의 에러창을 안뛰우기 위함임.
									MeshObj.layer = FN.LAYER_TILEDATA;
								
									MeshObj.transform.parent = m_RootTrans;
									Data = MeshObj.AddComponent<global::TileData>();
									
									m_MeshData.Add(buildTexPath, Data);

									Data.InitMeshTexture(buildTexPath, type);

									Data.ReSet();
								}
								else
								{
									Data = m_MeshData[buildTexPath];
								}
								
								Data.AddMesh(x, y, z, d);

								// Corners are added only while handling face bit 16 (i == 4), and
								// not for NOTMOVE_TYPE or WATER_TYPE or when nCorner is not 1. The
								// inner loop overwrites d, but the outer loop sets it again on
								// each pass.
								if(type != WorldGeneraterManager.NOTMOVE_TYPE && type != WorldGeneraterManager.WATER_TYPE && TileData.nCorner == 1 && (d & 16) != 0)
								{
									// Checks the low four bits of the same mask. For example,
									// Occlusion 0b010101 adds corner pieces for d = 1 and d = 4.
									for (int j = 0; j< 4; j++) {
										d = 1 << j;

										if( (Occlusion & d) == 0)
											continue;	
										
										//Set corner Mesh 
										string cornerPath = string.Format("{0}_Corner", buildTexPath);
										// One corner entry exists per texture, not per direction.
										// InitCornerMesh gets the d of whichever cell first
										// creates it.
										if (!m_MeshData.ContainsKey(cornerPath))
										{
											GameObject MeshObj = new GameObject();
											MeshObj.name = cornerPath;
											MeshObj.layer = FN.LAYER_TILEDATA;
										
											MeshObj.transform.parent = m_RootTrans;
											Data = MeshObj.AddComponent<global::TileData>();
											
											m_MeshData.Add(cornerPath, Data);

											Data.InitCornerMesh(buildTexPath, d);

											Data.ReSet();
										}
										else
										{
											Data = m_MeshData[cornerPath];
										}

										Data.AddCornerMesh(x, y, z, d);
									}
								}
							}
						}
						else if(TileData.nChunk == 2) //for no-single block
						{
							int d = 0;
							for(int i = 0; i < 6; i++)
							{
								d = 1 << i;
								
								if( (Occlusion & d) == 0)
									continue;	

								string buildTexPath = TileData.Texture[tile, i];
								
								if (!m_MeshData.ContainsKey(buildTexPath))
								{
									GameObject MeshObj = new GameObject();
									MeshObj.name = string.Format("TileData_Tex[{0}]", buildTexPath);
									MeshObj.layer = FN.LAYER_TILEDATA;
								
									MeshObj.transform.parent = m_RootTrans;
									Data = MeshObj.AddComponent<global::TileData>();
									
									m_MeshData.Add(buildTexPath, Data);

									Data.InitMeshTexture(buildTexPath, type);

									Data.ReSet();
								}
								else
								{
									Data = m_MeshData[buildTexPath];
								}
								
								Data.AddMeshSingel(x, y, z, d);
							}
						}
					}
				}
			}
		}

		// Meshes are built only after every cell has been added.
		foreach (KeyValuePair<string, TileData> pair in m_MeshData)
		{
			TileData SingleData = pair.Value;
			SingleData.BuildMesh();
		}
	}

	private void Awake()
	{
		// m_MeshData is created here, so Rebuild and SetChunkInfo must not run before Awake.
		m_RootTrans = transform;
		
		m_MeshData = new Dictionary<string, TileData>();
	}
	
	/// <summary>
	/// Moves the chunk to a new start and builds it at once. A call with the same start does
	/// nothing, even if the world data has changed; use SetRebuild for that.
	/// </summary>
	public void SetChunkInfo(int stPosX, int stPosY)
	{
		if( (m_nStartX == stPosX) && (m_nStartY == stPosY) )
			return;
		
		m_nStartX = stPosX;
		m_nStartY = stPosY;
		
		// For example, with a chunk size of 16, a start of (32, 48) covers X 32..47 and Z 48..63.
		m_nEndX = stPosX + FN.CHUNKSIZE_XY;
		m_nEndY = stPosY + FN.CHUNKSIZE_XY;
		
		m_RectPos = new Vector2[]{
				new Vector2(m_nStartX, m_nStartY)
				, new Vector2(m_nEndX, m_nStartY)
				, new Vector2(m_nStartX, m_nEndY)
				, new Vector2(m_nEndX, m_nEndY)
		}
		;
		
		TileData Data = null; 

		foreach (KeyValuePair<string, TileData> pair in m_MeshData)
		{
			TileData SingleData = pair.Value;
			SingleData.ReSet();
		}
		
		for(int x = m_nStartX; x < m_nEndX; x++)
		{
			for(int z = m_nStartY; z < m_nEndY; z++)
			{
				int mapHeight = WorldGeneraterManager.Inst().GetTileHeight(x, z);
				for (int y = mapHeight; y >= 0; y--)
				{					
					int Occlusion = WorldGeneraterManager.Inst().VoxelPredictOcclusionAt(x, y, z);
					
					if (Occlusion != 0)
					{
						short type =  WorldGeneraterManager.Inst().GetTileDataChunk(x, y, z);

						if (type == 0) continue;
						
						int tile =  WorldGeneraterManager.Inst().GetTileStratum(x, y, z);

						STRUCT_TILEDATA TileData = DataManager.Inst().GetTileData(type);
						
						//mesh
						if(TileData.nChunk == 0)
						{
							if (!m_MeshData.ContainsKey(TileData.ObjData))
							{
								GameObject MeshObj = new GameObject();
								MeshObj.name = string.Format("TileData_[{0}]", TileData.ObjData);
								MeshObj.layer = FN.LAYER_TILEDATA;
								
								MeshObj.transform.parent = m_RootTrans;
								Data = MeshObj.AddComponent<global::TileData>();
								m_MeshData.Add(TileData.ObjData, Data);
								
								Data.InitMesh(TileData.ObjData, type);

								Data.ReSet();
							}
							else
							{
								Data = m_MeshData[TileData.ObjData];
							}

							Data.AddMesh(new Vector3(x, y, z));
						}
						else if(TileData.nChunk == 1) //for block
						{				
							int d = 0;
							for(int i = 0; i < 6; i++)
							{
								d = 1 << i;
								
								if( (Occlusion & d) == 0)
									continue;	
								
								string buildTexPath = TileData.Texture[tile, i];
								
								if (!m_MeshData.ContainsKey(buildTexPath))
								{
									GameObject MeshObj = new GameObject();
									MeshObj.name = string.Format("TileData_Tex[{0}]", buildTexPath);	//유니티의 에러창을 안뛰우기 위함임.
									MeshObj.layer = FN.LAYER_TILEDATA;
								
									MeshObj.transform.parent = m_RootTrans;
									Data = MeshObj.AddComponent<global::TileData>();
									
									m_MeshData.Add(buildTexPath, Data);
									
									Data.InitMeshTexture(buildTexPath, type);

									Data.ReSet();
								}
								else
								{
									Data = m_MeshData[buildTexPath];
								}
								
								Data.AddMesh(x, y, z, d);

								if(type != WorldGeneraterManager.NOTMOVE_TYPE && type != WorldGeneraterManager.WATER_TYPE && TileData.nCorner == 1 && (d & 16) != 0)
								{
									for (int j = 0; j< 4; j++) {
										d = 1 << j;

										if( (Occlusion & d) == 0)
											continue;	
										
										//Set corner Mesh 
										string cornerPath = string.Format("{0}_Corner", buildTexPath);
										if (!m_MeshData.ContainsKey(cornerPath))
										{
											GameObject MeshObj = new GameObject();
											MeshObj.name = cornerPath;
											MeshObj.layer = FN.LAYER_TILEDATA;
										
											MeshObj.transform.parent = m_RootTrans;
											Data = MeshObj.AddComponent<global::TileData>();
											
											m_MeshData.Add(cornerPath, Data);

											Data.InitCornerMesh(buildTexPath, d);

											Data.ReSet();
										}
										else
										{
											Data = m_MeshData[cornerPath];
										}

										Data.AddCornerMesh(x, y, z, d);
									}
								}
							}
						}
						else if(TileData.nChunk == 2) //for no-single block
						{
							int d = 0;
							for(int i = 0; i < 6; i++)
							{
								d = 1 << i;
								
								if( (Occlusion & d) == 0)
									continue;	

								string buildTexPath = TileData.Texture[tile, i];
								
								if (!m_MeshData.ContainsKey(buildTexPath))
								{
									GameObject MeshObj = new GameObject();
									MeshObj.name = string.Format("TileData_Tex[{0}]", buildTexPath);
									MeshObj.layer = FN.LAYER_TILEDATA;
								
									MeshObj.transform.parent = m_RootTrans;
									Data = MeshObj.AddComponent<global::TileData>();
									
									m_MeshData.Add(buildTexPath, Data);

									Data.InitMeshTexture(buildTexPath, type);

									Data.ReSet();
								}
								else
								{
									Data = m_MeshData[buildTexPath];
								}
								
								Data.AddMeshSingel(x, y, z, d);
							}
						}
					}
				}
			}
		}

		// After a fresh build every entry is shown, and the next Update call re-tests visibility.
		Incam = true;

		foreach (KeyValuePair<string, TileData> pair in m_MeshData)
		{
			TileData SingleData = pair.Value;
			SingleData.BuildMesh();
			SingleData.SetRander(Incam);
		}
	}

	// Use this for initialization
	void Start()
	{
		
	}
	
	// Update is called once per frame
	void Update()
	{	
		// After a deferred rebuild, all entries are shown again and Incam is set to true, so the
		// camera test below turns them off if needed.
		if(m_Rebuild)
		{
			Rebuild();
			
			m_Rebuild = false;

			Incam = true;

			foreach (KeyValuePair<string, TileData> pair in m_MeshData)
			{
				TileData SingleData = pair.Value;
				SingleData.SetRander(Incam);
			}
		}

		if (m_RectPos == null)
			return;
		
		if (FN.MainCameraTrans == null)
		{
			return;
		}

		Vector2 v2CameraPos = new Vector2(FN.MainCameraTrans.position.x, FN.MainCameraTrans.position.z);
		
		bool bIncam = false;
		float MinDistJ = 50.0f;

		// A negative yaw is replaced with 360.
		float CameraAngle = FN.MainCameraTrans.eulerAngles.y;
		if (CameraAngle < 0)
		{
			CameraAngle = 360;
		}
		
		for (int j = 0; j < m_RectPos.Length; j++)
		{
			// Gets each corner's angle from the camera, wraps it into 0–360, then measures it
			// relative to the camera's yaw.
			float VA = -FN.GetViewAngle360(m_RectPos[j], v2CameraPos);			
			if (VA < 0) VA += 360;

			VA -= CameraAngle;
			if (VA < 0) VA += 360;

			// Corners whose relative angle is over 180 count as behind the camera.
			if (VA > 180)
				continue;

			// This is a plain straight-line distance, not a squared one. It is compared with 50
			// world units: a camera at (10, 10) is about 14.1 from a corner at (0, 0), so the
			// chunk counts as visible.
			float DistSqJ = Vector2.Distance(m_RectPos[j], v2CameraPos);
			if (DistSqJ < MinDistJ)
			{
				m_dist = DistSqJ;
				bIncam = true;
				break;
			}
		}

		// Renderers are switched only when visibility changes, not every frame.
		if (Incam != bIncam)
		{
			Incam = bIncam;

			foreach (KeyValuePair<string, TileData> pair in m_MeshData)
			{
				TileData SingleData = pair.Value;
				SingleData.SetRander(bIncam);
			}
		}
	}

	void OnDestroy()
	{
		
	}

	void OnDrawGizmos()
	{

	}
}

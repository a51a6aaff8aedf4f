/*
 * Accumulates the faces of many unit cubes into one mesh per GameObject and shows it through a
 * MeshRenderer, MeshFilter and MeshCollider that Awake creates. An Init method first picks the
 * material, texture and layer, and whether rendering and collision are on. ReSet then empties four
 * parallel buffers, the Add methods append faces or whole prefab meshes to them, and BuildMesh
 * only raises a flag. The next FixedUpdate or LateUpdate copies the buffers into the mesh and,
 * when collision is on, refreshes the collider. Face geometry and UVs come from static tables
 * filled by the first Awake, and each face reads neighbouring cells through
 * WorldGeneraterManager.GetTileData to darken its corners.
 */
using UnityEngine;
using System.Collections.Generic;

public class TileData : MonoBehaviour
{
    /// <summary>
    /// Full-cell UVs, 0 to 1 on each face, used by AddMeshSingel; like every static table below, it
    /// is shared by all TileData objects and filled once in Awake.
    /// </summary>
    private static Vector2[] m_MeshUVData = null;

    /// <summary>
    /// Corners of the top face of a unit cube centred on the origin. Each face table holds four
    /// corners that the Add methods offset by the cube position, and the matching UV table holds
    /// one UV per corner in the same order.
    /// </summary>
    private static Vector3[] m_TopMeshPosData = null;
    private static Vector2[] m_TopMeshUVData = null;

    private static Vector3[] m_BottomMeshPosData = null;
    private static Vector2[] m_BottomMeshUVData = null;

    private static Vector3[] m_LeftMeshPosData = null;
    private static Vector2[] m_LeftMeshUVData = null;

    private static Vector3[] m_RightMeshPosData = null;
    private static Vector2[] m_RightMeshUVData = null;

    private static Vector3[] m_FrontMeshPosData = null;
    private static Vector2[] m_FrontMeshUVData = null;

    private static Vector3[] m_BackMeshPosData = null;
    private static Vector2[] m_BackMeshUVData = null;

    private Mesh tileMesh;
    private Transform m_RootTrans;
    private Mesh m_pMeshData;
    private MeshCollider m_mCollider;
    private Material m_sharedMaterial;
    private MeshRenderer m_mRender;
    private MeshFilter m_mfilter;
    /// <summary>
    /// Count of prefab or corner meshes appended by AddMesh(Vector3) and AddCornerMesh; it sets
    /// their index base and is kept apart from m_VectorCount.
    /// </summary>
    private int m_MeshCount = 0;
    /// <summary>
    /// Vertices appended by the face builders, growing by 4 per face; each new face's triangle
    /// indices are offset by it so they point at that face's own four vertices.
    /// </summary>
    public int m_VectorCount = 0;
    /// <summary>
    /// Set true by the water setup and false for ordinary types; the NOTMOVE branches leave it as
    /// it was.
    /// </summary>
    public bool m_IsWater = false;
    /// <summary>
    /// When true, a rebuild also pushes the new mesh into the MeshCollider; the water and corner
    /// setups turn it off.
    /// </summary>
    private bool m_MeshColler = true;
    public int m_VCount = 0;
    /// <summary>
    /// Tile type from the last InitMeshTexture or InitMesh call; SetRander reads it.
    /// </summary>
    private int m_Type = 0;
    /// <summary>
    /// Set by BuildMesh and cleared once FixedUpdate or LateUpdate has uploaded the buffers.
    /// </summary>
    private bool m_MeshRebuild = false;

    /// <summary>
    /// The buffers are parallel: m_vpos, m_vuv and m_vColor get one entry per vertex from the face
    /// builders, and m_vidx holds three indices per triangle into them.
    /// </summary>
    private List<Vector3> m_vpos = new List<Vector3>();
    private List<Vector2> m_vuv = new List<Vector2>();
    private List<int> m_vidx = new List<int>();
    private List<Color> m_vColor = new List<Color>();

    /// <summary>
    /// Equals 1/512; every cube-face UV is pulled this far inside its 0.25 × 0.25 cell so that
    /// sampling stays within that cell of the texture.
    /// </summary>
    float inPixel = 0.001953125f;

    /// <summary>
    /// Corner tints indexed by how many of three nearby cells (two edge neighbours and their shared
    /// diagonal) are occupied, 0 to 3; a count of 0 keeps white and 3 gives 0.15.
    /// </summary>
    private static Color[] m_ShdowColor = { new Color(1,1,1),new Color(0.5f,0.5f,0.5f),new Color(0.25f,0.25f,0.25f),new Color(0.15f,0.15f,0.15f) };
    /// <summary>
    /// Milder table used only for top faces: one occupied neighbour still gives white, two give 0.6
    /// and three give 0.3.
    /// </summary>
    private static Color[] m_TopShdowColor = { new Color(1, 1, 1), new Color(1, 1, 1),new Color(0.6f,0.6f,0.6f), new Color(0.3f, 0.3f, 0.3f) };
    // Use this for initialization
    void Awake()
    {
        m_RootTrans = transform;
        tileMesh = new Mesh();
        // Renderer, filter and collider are created here, so every Init and Add method depends on
        // Awake having run first.
        m_mRender = gameObject.AddComponent<MeshRenderer>();
        m_mfilter = gameObject.AddComponent<MeshFilter>();
        m_mCollider = gameObject.AddComponent<MeshCollider>();

        // Shadows, light probes, reflection probes and motion vectors are switched off for this
        // renderer; the per-vertex colours from the Add methods are the only shading this code
        // supplies.
        m_mRender.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        m_mRender.receiveShadows = false;
        m_mRender.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
        m_mRender.motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;
        m_mRender.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;

        // Filter and collider both point at the same tileMesh, so a rebuild only has to refill
        // that one Mesh.
        m_mfilter.mesh = tileMesh;
        m_mCollider.sharedMesh = tileMesh;

        // Only the first TileData to wake fills the static tables; later instances find
        // m_TopMeshPosData already set and skip the whole block.
        if (m_TopMeshPosData == null)
        {
            m_TopMeshPosData = new Vector3[4];
            m_TopMeshUVData = new Vector2[4];

            // Every face table uses the same corner pattern: 0 and 1 differ along one axis, 0 and
            // 2 along the other, and 3 is opposite 0. The triangle lists and the per-corner tint
            // code both rely on this order.
            m_TopMeshPosData[0] = new Vector3(-0.5f, 0.5f, -0.5f);
            m_TopMeshPosData[1] = new Vector3(0.5f, 0.5f, -0.5f);
            m_TopMeshPosData[2] = new Vector3(-0.5f, 0.5f, 0.5f);
            m_TopMeshPosData[3] = new Vector3(0.5f, 0.5f, 0.5f);

            // Top UVs run from 0.25-inPixel down to inPixel as x and z rise, so the top texture is
            // mirrored on both axes compared with the bottom table.
            m_TopMeshUVData[0] = new Vector2(0.25f - inPixel,0.25f - inPixel);
            m_TopMeshUVData[1] = new Vector2(inPixel,0.25f - inPixel);
            m_TopMeshUVData[2] = new Vector2(0.25f - inPixel, inPixel);
            m_TopMeshUVData[3] = new Vector2(inPixel,inPixel);

            m_BottomMeshPosData = new Vector3[4];
            m_BottomMeshUVData = new Vector2[4];

            m_BottomMeshPosData[0] = new Vector3(-0.5f, -0.5f, -0.5f);
            m_BottomMeshPosData[1] = new Vector3(0.5f, -0.5f, -0.5f);
            m_BottomMeshPosData[2] = new Vector3(-0.5f, -0.5f, 0.5f);
            m_BottomMeshPosData[3] = new Vector3(0.5f, -0.5f, 0.5f);

            m_BottomMeshUVData[0] = new Vector2(inPixel,inPixel);
            m_BottomMeshUVData[1] = new Vector2(0.25f - inPixel, inPixel);
            m_BottomMeshUVData[2] = new Vector2(inPixel, 0.25f - inPixel);
            m_BottomMeshUVData[3] = new Vector2(0.25f - inPixel, 0.25f - inPixel);

            m_FrontMeshPosData = new Vector3[4];
            m_FrontMeshUVData = new Vector2[4];

            // The front face lies on the x = +0.5 plane, back on x = -0.5, left on z = +0.5 and
            // right on z = -0.5; the neighbour reads in the Add methods look past these same
            // planes.
            m_FrontMeshPosData[0] = new Vector3(0.5f, -0.5f, -0.5f);
            m_FrontMeshPosData[1] = new Vector3(0.5f, 0.5f, -0.5f);
            m_FrontMeshPosData[2] = new Vector3(0.5f, -0.5f, 0.5f);
            m_FrontMeshPosData[3] = new Vector3(0.5f, 0.5f, 0.5f);

            m_FrontMeshUVData[0] = new Vector2(inPixel,inPixel);
            m_FrontMeshUVData[1] = new Vector2(inPixel, 0.25f - inPixel);
            m_FrontMeshUVData[2] = new Vector2(0.25f - inPixel, inPixel);
            m_FrontMeshUVData[3] = new Vector2(0.25f - inPixel, 0.25f - inPixel);

            m_BackMeshPosData = new Vector3[4];
            m_BackMeshUVData = new Vector2[4];

            m_BackMeshPosData[0] = new Vector3(-0.5f, -0.5f, -0.5f);
            m_BackMeshPosData[1] = new Vector3(-0.5f, 0.5f, -0.5f);
            m_BackMeshPosData[2] = new Vector3(-0.5f, -0.5f, 0.5f);
            m_BackMeshPosData[3] = new Vector3(-0.5f, 0.5f, 0.5f);

            m_BackMeshUVData[0] = new Vector2(0.25f - inPixel,inPixel);
            m_BackMeshUVData[1] = new Vector2(0.25f - inPixel, 0.25f - inPixel);
            m_BackMeshUVData[2] = new Vector2(inPixel,inPixel);
            m_BackMeshUVData[3] = new Vector2(inPixel, 0.25f - inPixel);

            m_LeftMeshPosData = new Vector3[4];
            m_LeftMeshUVData = new Vector2[4];

            m_LeftMeshPosData[0] = new Vector3(-0.5f, -0.5f, 0.5f);
            m_LeftMeshPosData[1] = new Vector3(-0.5f, 0.5f, 0.5f);
            m_LeftMeshPosData[2] = new Vector3(0.5f, -0.5f, 0.5f);
            m_LeftMeshPosData[3] = new Vector3(0.5f, 0.5f, 0.5f);

            m_LeftMeshUVData[0] = new Vector2(0.25f - inPixel,inPixel);
            m_LeftMeshUVData[1] = new Vector2(0.25f - inPixel, 0.25f - inPixel);
            m_LeftMeshUVData[2] = new Vector2(inPixel,inPixel);
            m_LeftMeshUVData[3] = new Vector2(inPixel, 0.25f - inPixel);

            m_RightMeshPosData = new Vector3[4];
            m_RightMeshUVData = new Vector2[4];

            m_RightMeshPosData[0] = new Vector3(-0.5f, -0.5f, -0.5f);
            m_RightMeshPosData[1] = new Vector3(-0.5f, 0.5f, -0.5f);
            m_RightMeshPosData[2] = new Vector3(0.5f, -0.5f, -0.5f);
            m_RightMeshPosData[3] = new Vector3(0.5f, 0.5f, -0.5f);

            m_RightMeshUVData[0] = new Vector2(inPixel,inPixel);
            m_RightMeshUVData[1] = new Vector2(inPixel, 0.25f - inPixel);
            m_RightMeshUVData[2] = new Vector2(0.25f - inPixel,inPixel);
            m_RightMeshUVData[3] = new Vector2(0.25f - inPixel, 0.25f - inPixel);

            // Whole-texture UVs, so AddMeshSingel maps the full texture onto each face instead of
            // a 0.25 cell.
            m_MeshUVData = new Vector2[4];

            m_MeshUVData[0] = new Vector2(0, 0 );
            m_MeshUVData[1] = new Vector2(0, 1 );
            m_MeshUVData[2] = new Vector2(1, 0 );
            m_MeshUVData[3] = new Vector2(1, 1 );
        }
    }

    /// <summary>
    /// 初始化地块
    /// </summary>
    public void InitMeshTexture(string _tex , int type)
    {
        // Records the type, then sets the renderer, collider and layer for it, and finally loads a
        // material from a Cube prefab and gives it the texture named by _tex.
        m_Type = type;

        GameObject meshObject = null; 

        // Water is drawn but has no collision, and later rebuilds will leave the collider alone.
        if( type == WorldGeneraterManager.WATER_TYPE)
        {
            meshObject = ResourcesManager.Load("Cube/CubeWater");
            m_IsWater = true;
            m_MeshColler = false;
            m_mCollider.enabled = false;
            m_mRender.enabled = true;
            this.gameObject.layer = FN.LAYER_TILEDATA;

        }else
        if( type == WorldGeneraterManager.NOTMOVE_TYPE )
        {
            // NOTMOVE turns collision on but hides the renderer and uses the wall layer, so the
            // tile blocks movement without being drawn.
            meshObject = ResourcesManager.Load("Cube/CubeBase");
            m_MeshColler = true;
            m_mCollider.enabled = true;
            m_mRender.enabled = false;
            this.gameObject.layer = FN.LAYER_TILEWALL;
        }
        else
        {
            // Any other type is drawn on the tile layer and keeps whatever m_MeshColler and
            // collider state an earlier call left, which is true and enabled on a fresh object.
            meshObject = ResourcesManager.Load("Cube/CubeBase");
            m_IsWater = false;
            m_mRender.enabled = true;
            this.gameObject.layer = FN.LAYER_TILEDATA;
        }

        // If ResourcesManager.Load returned null, the GetComponent call here throws. Reading
        // .material after this assignment gives the renderer its own material instance, so the
        // texture set next changes this tile only.
        m_mRender.material = meshObject.GetComponent<MeshRenderer>().sharedMaterial;
        m_mRender.material.mainTexture = GetCubeTexture(_tex);
    }

    /// <summary>
    /// 地块类型
    /// </summary>
    public void InitMesh(string _Object, int type)
    {
        // Works like InitMeshTexture but takes the prefab path directly and keeps its shared mesh
        // for AddMesh(Vector3); it does not change the layer.
        m_Type = type;
        // string.Format with no arguments returns the path unchanged unless it contains braces,
        // which are parsed as format items.
        GameObject meshObject = ResourcesManager.Load(string.Format(_Object));
        MeshFilter filter = meshObject.GetComponent<MeshFilter>();

        // Must be set here before AddMesh(Vector3) runs, because that method reads it directly.
        m_pMeshData = filter.sharedMesh;

        m_mRender.material = meshObject.GetComponent<MeshRenderer>().sharedMaterial;
        // The type branches match InitMeshTexture's, minus the layer changes.
        if (type == WorldGeneraterManager.WATER_TYPE)
        {
            m_IsWater = true;
            m_MeshColler = false;
            m_mCollider.enabled = false;
            m_mRender.enabled = true;

        }
        else if (type == WorldGeneraterManager.NOTMOVE_TYPE)
        {
            m_MeshColler = true;
            m_mCollider.enabled = true;
            m_mRender.enabled = false;
        }
        else
        {
            m_IsWater = false;
            m_mRender.enabled = true;
        }
    }

    /// <summary>
    /// 地块
    /// </summary>
    Texture GetCubeTexture( string _tex )
    {
        // The texture path is "Cube/" followed by the given name.
        Texture tex = ResourcesManager.LoadTexture(string.Format("Cube/{0}", _tex));
        return tex;
    }

    /// <summary>
    /// 初始化三角块
    /// </summary>
    public void InitCornerMesh(string _tex,int Around)
    {
        // Uses the material from the renderer that WorldGeneraterManager supplies for corner
        // meshes, with this tile's texture applied to the instance.
        m_mRender.material = WorldGeneraterManager.Inst().GetCubeCornerMeshRedner().sharedMaterial;
        m_mRender.material.mainTexture = GetCubeTexture(_tex);
        // Corner tiles have no collision, and later rebuilds will not touch the collider.
        m_mCollider.enabled = false;
        m_MeshColler = false;
    }

    /// <summary>
    ///   show hide tile
    /// </summary>
    public void SetRander( bool rander )
    {
        // NOTMOVE tiles are collision-only, so they ignore show and hide requests and stay hidden.
        if (m_Type == WorldGeneraterManager.NOTMOVE_TYPE)
        {
            return;
        }

        m_mRender.enabled = rander;
	}

    /// <summary>
    /// Empties the four buffers and both index bases. Call it before adding faces again, or the new
    /// geometry is appended after the old. The mesh already uploaded and the rebuild flag are left
    /// as they are.
    /// </summary>
    public void ReSet()
    {
        m_vpos.Clear();
        m_vuv.Clear();
        m_vidx.Clear();
        m_vColor.Clear();
        m_MeshCount = 0;
        m_VectorCount = 0;
    }

    public void AddCornerMesh(int x, int y, int z, int Around)
    {
        // Appends one corner mesh from WorldGeneraterManager at cell (x,y,z) and shifts its UVs by
        // (-x*0.25, -z*0.25); for x=2, z=1 the shift is (-0.5, -0.25). Returns with nothing added
        // when no mesh exists for Around.
        Vector3 pos = new Vector3(x, y, z);
        Vector2 cuv = Vector2.zero;
        cuv.x = -x * 0.25f;
        cuv.y = -z * 0.25f;

        Mesh mesh = WorldGeneraterManager.Inst().GetCubeCornerMesh(Around);
        if (mesh == null)
            return;

        // Adds positions and UVs only; m_vColor gets nothing from this method.
        for (int i = 0; i < mesh.vertexCount; ++i)
        {
            m_vpos.Add(mesh.vertices[i] + pos);
            m_vuv.Add(mesh.uv[i] + cuv);
        }
        // The index base is m_MeshCount times this mesh's vertex count. It lines up with the
        // appended vertices only when every earlier append since ReSet came from this method or
        // AddMesh(Vector3) with the same vertex count.
        int iVA = m_MeshCount * mesh.vertexCount;

        for (int i = 0; i < mesh.triangles.Length; ++i)
        {
            m_vidx.Add(mesh.triangles[i] + iVA);
        }

        // Counts this mesh so the next append's indices start after its vertices.
        m_MeshCount++;
    }
    public void AddMesh(Vector3 _MeshPos)
    {
        // Appends the prefab mesh stored by InitMesh at _MeshPos. The same index-base rule as
        // AddCornerMesh applies, and no colours are added here either.
        Mesh mesh = m_pMeshData;

        for (int i = 0; i < mesh.vertexCount; ++i)
        {
            m_vpos.Add(mesh.vertices[i] + _MeshPos);
        }

        // The prefab's UVs go in unchanged, one per vertex, in the same order as the positions
        // above.
        m_vuv.AddRange(mesh.uv);

        int iVA = m_MeshCount * mesh.vertexCount;

        for (int i = 0; i < mesh.triangles.Length; ++i)
        {
            m_vidx.Add(mesh.triangles[i] + iVA);
        }

        m_MeshCount++;
    }
    public void AddMesh(int x, int y, int z, int Around)
    {
        // Keeps the original cell coordinates for the neighbour reads, because x, y and z are
        // overwritten below with hash values.
        int tx = x;
        int ty = y;
        int tz = z;


        Vector3 pos = new Vector3(x, y, z);

        // Picks a texture cell per cube with a fixed hash: z*19 selects one of three weightings,
        // and the sum sim is reduced mod 11, 4 and 7. Example x=2, y=3, z=1: sedmin 19, 19%3=1,
        // sim=10+21+7=38, giving x=5, y=2, z=3.
        int sedmin = (int)pos.z * 19;
        int sim = 0;
        // Since 19 % 3 is 1, sedmin % 3 equals z % 3 for non-negative z. For negative z the C#
        // remainder is zero or negative, so z=-1 and z=-2 both fall to the last branch.
        if ((sedmin % 3) == 0)
            sim = (int)(pos.x * 17 + pos.y * 7 + pos.z * 7);
        else if ((sedmin % 3) == 1)
            sim = (int)(pos.x * 5 + pos.y * 7 + pos.z * 7);
        else
            sim = (int)(pos.x * 13 + pos.y + pos.z * 17);

        // With negative coordinates sim can be negative, and then these remainders are negative as
        // well, which flips the sign of the UV shift.
        x = sim % 11;
        y = sim % 4;
        z = sim % 7;


        // Each face branch adds 4 positions, 4 UVs, 6 indices and 4 colours, keeping the buffers
        // parallel. The first five checks form an else-if chain, so only the first set bit among
        // UP, DOWN, LEFT, RIGHT and FRONT is built; BACK is tested separately.
        Vector2 cuv = Vector2.zero;
        int bright = 0;
        if ((Around & (int)FaceEnmue.UP) != 0)
        {
            // The top shift is (-x*0.25, -z*0.25). With x=5, z=3, corner 0 lands at (-1.0-inPixel,
            // -0.5-inPixel), outside 0..1, so the texture's wrap mode decides what is sampled.
            cuv.x = -x * 0.25f;
            cuv.y = -z * 0.25f;

            for (int i = 0; i < m_TopMeshPosData.Length; ++i)
            {
                m_vpos.Add(m_TopMeshPosData[i] + pos);
                m_vuv.Add(m_TopMeshUVData[i] + cuv);
            }

            // The eight cells in the layer just above (ty+1) around the top face; any non-zero
            // value from GetTileData counts as occupied.
            short b_left = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty + 1, tz);
            short b_right = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty + 1, tz);
            short b_front = WorldGeneraterManager.Inst().GetTileData(tx, ty + 1, tz - 1);
            short b_back = WorldGeneraterManager.Inst().GetTileData(tx, ty + 1, tz + 1);

            short b_luing = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty + 1, tz - 1);
            short b_ruing = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty + 1, tz - 1);
            short b_lubg = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty + 1, tz + 1);
            short b_rubg = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty + 1, tz + 1);

            // With back and left occupied and front and right empty, corner 2 gets a count of 2,
            // corner 1 gets 0, and corners 0 and 3 get 1 each. The split then runs along the 0-3
            // diagonal, joining the two equal corners instead of the darkest and brightest; the
            // mirrored case makes corner 1 the dark one.
            if ((b_back != 0 && b_front == 0 && b_left != 0 && b_right == 0) || (b_back == 0 && b_front != 0 && b_left == 0 && b_right != 0))
            {
                m_vidx.Add( 0 + m_VectorCount );
                m_vidx.Add( 3 + m_VectorCount );
                m_vidx.Add( 1 + m_VectorCount );
                m_vidx.Add( 2 + m_VectorCount );
                m_vidx.Add( 3 + m_VectorCount );
                m_vidx.Add( 0 + m_VectorCount );
            }
            else
            {
                // Default split along the 1-2 diagonal.
                m_vidx.Add( 0 + m_VectorCount );
                m_vidx.Add( 2 + m_VectorCount );
                m_vidx.Add( 1 + m_VectorCount );
                m_vidx.Add( 1 + m_VectorCount );
                m_vidx.Add( 2 + m_VectorCount );
                m_vidx.Add( 3 + m_VectorCount );
            }

            // Corner 0 at (-x,-z) counts left, front and the diagonal between them; the other
            // three corners do the same with their own two edges and diagonal. Example: left and
            // front occupied with the diagonal empty gives 2, a 0.6 tint.
            bright = 0;
            if (b_left != 0) bright++;
            if (b_front != 0) bright++;
            if (b_luing != 0) bright++;
            m_vColor.Add(m_TopShdowColor[bright]);

            bright = 0;
            if (b_right != 0) bright++;
            if (b_front != 0) bright++;
            if (b_ruing != 0) bright++;
            m_vColor.Add(m_TopShdowColor[bright]);

            bright = 0;
            if (b_left != 0) bright++;
            if (b_back != 0) bright++; 
            if (b_lubg != 0) bright++;
            m_vColor.Add(m_TopShdowColor[bright]);

            bright = 0;
            if (b_right != 0) bright++;
            if (b_back != 0) bright++;
            if (b_rubg != 0) bright++;
            m_vColor.Add(m_TopShdowColor[bright]);

            // Moves the base past this face's four vertices before the next face is added.
            m_VectorCount += 4;
        }
        else if ((Around & (int)FaceEnmue.DOWN) != 0)
        {
            // Bottom faces use a positive shift, (x*0.25, z*0.25), and are always split along the
            // 1-2 diagonal.
            cuv.x = x * 0.25f;
            cuv.y = z * 0.25f;

            for (int i = 0; i < m_BottomMeshPosData.Length; ++i)
            {
                m_vpos.Add(m_BottomMeshPosData[i] + pos);
                m_vuv.Add(m_BottomMeshUVData[i] + cuv);
            }

            m_vidx.Add( 0 + m_VectorCount );
            m_vidx.Add( 1 + m_VectorCount );
            m_vidx.Add( 2 + m_VectorCount );
            m_vidx.Add( 1 + m_VectorCount );
            m_vidx.Add( 3 + m_VectorCount );
            m_vidx.Add( 2 + m_VectorCount );

            // The base is advanced before the neighbour reads here, but only colour code follows,
            // and it does not use the base.
            m_VectorCount += 4;

            // Cells in the layer below (ty-1). Corner tints here use m_ShdowColor, so a single
            // occupied neighbour already halves the brightness.
            short d_left = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty - 1, tz);
            short d_right = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty - 1, tz);
            short d_front = WorldGeneraterManager.Inst().GetTileData(tx, ty - 1, tz - 1);
            short d_back = WorldGeneraterManager.Inst().GetTileData(tx, ty - 1, tz + 1);

            short d_luing = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty - 1, tz - 1);
            short d_ruing = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty - 1, tz - 1);
            short d_lubg = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty - 1, tz + 1);
            short d_rubg = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty - 1, tz + 1);

            bright = 0;
            if (d_left != 0) bright++;
            if (d_front != 0) bright++;
            if (d_luing != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            bright = 0;
            if (d_right != 0) bright++;
            if (d_front != 0) bright++;
            if (d_ruing != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            bright = 0;
            if (d_left != 0) bright++;
            if (d_back != 0) bright++;
            if (d_lubg != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            bright = 0;
            if (d_right != 0) bright++;
            if (d_back != 0) bright++; 
            if (d_rubg != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);
        }
        else if ((Around & (int)FaceEnmue.LEFT) != 0)
        {
            // The left face on z = +0.5 takes u from the hashed x and v from the hashed y.
            cuv.x = -x * 0.25f;
            cuv.y = y * 0.25f;

            for (int i = 0; i < m_LeftMeshPosData.Length; ++i)
            {
                m_vpos.Add(m_LeftMeshPosData[i] + pos);
                m_vuv.Add(m_LeftMeshUVData[i] + cuv);
            }

            // Neighbours in the slice past the face at tz+1; l_up reads ty-1 and l_down reads
            // ty+1, and the tint code pairs them with corners by those names.
            short l_up = WorldGeneraterManager.Inst().GetTileData(tx, ty - 1, tz + 1);
            short l_down = WorldGeneraterManager.Inst().GetTileData(tx, ty + 1, tz + 1);
            short l_left = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty, tz + 1);
            short l_right = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty, tz + 1);

            short l_ulp = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty - 1, tz + 1);
            short l_ldp = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty + 1, tz + 1);
            short l_urp = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty - 1, tz + 1);
            short l_drp = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty + 1, tz + 1);

            // Split along the 0-3 diagonal when up and right, or down and left, are occupied;
            // otherwise along 1-2.
            if ((l_up != 0 && l_right != 0) || (l_down != 0 && l_left != 0))
            {
                m_vidx.Add( 3 + m_VectorCount );
                m_vidx.Add( 0 + m_VectorCount );
                m_vidx.Add( 2 + m_VectorCount );
                m_vidx.Add( 3 + m_VectorCount );
                m_vidx.Add( 1 + m_VectorCount );
                m_vidx.Add( 0 + m_VectorCount );
            }
            else
            {
                m_vidx.Add( 0 + m_VectorCount );
                m_vidx.Add( 2 + m_VectorCount );
                m_vidx.Add( 1 + m_VectorCount );
                m_vidx.Add( 1 + m_VectorCount );
                m_vidx.Add( 2 + m_VectorCount );
                m_vidx.Add( 3 + m_VectorCount );
            }

            // Tints follow the vertex table: corner 0 (x-, y-) uses up and left, 1 uses down and
            // left, 2 uses up and right, and 3 uses down and right.
            bright = 0;
            if (l_up != 0) bright++;
            if (l_left != 0) bright++;
            if (l_ulp != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            bright = 0;
            if (l_down != 0) bright++;
            if (l_left != 0) bright++;
            if (l_ldp != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            bright = 0;
            if (l_up != 0) bright++;
            if (l_right != 0) bright++;
            if (l_urp != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            bright = 0;
            if (l_down != 0) bright++;
            if (l_right != 0) bright++; 
            if (l_drp != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            m_VectorCount += 4;
        }
        else if ((Around & (int)FaceEnmue.RIGHT) != 0)
        {
            // The right face on z = -0.5 uses a positive (x, y) UV shift and reads the slice at
            // tz-1.
            cuv.x = x * 0.25f;
            cuv.y = y * 0.25f;

            for (int i = 0; i < m_RightMeshPosData.Length; ++i)
            {
                m_vpos.Add(m_RightMeshPosData[i] + pos);
                m_vuv.Add(m_RightMeshUVData[i] + cuv);
            }

            short r_up = WorldGeneraterManager.Inst().GetTileData(tx, ty - 1, tz - 1);
            short r_down = WorldGeneraterManager.Inst().GetTileData(tx, ty + 1, tz - 1);
            short r_left = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty, tz - 1);
            short r_right = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty, tz - 1);

            short r_ulp = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty - 1, tz - 1);
            short r_ldp = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty + 1, tz - 1);
            short r_urp = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty - 1, tz - 1);
            short r_drp = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty + 1, tz - 1);

            // Here the 1-2 split, triangles (0,1,2) and (1,3,2), is chosen when right and down, or
            // up and left, are occupied; otherwise the 0-3 split (0,1,3) and (3,2,0) is used.
            if ((r_right != 0 && r_down != 0) || (r_up != 0 && r_left != 0))
            {
                m_vidx.Add( 0 + m_VectorCount );
                m_vidx.Add( 1 + m_VectorCount );
                m_vidx.Add( 2 + m_VectorCount );
                m_vidx.Add( 1 + m_VectorCount );
                m_vidx.Add( 3 + m_VectorCount );
                m_vidx.Add( 2 + m_VectorCount );
            }
            else
            {
                m_vidx.Add( 0 + m_VectorCount );
                m_vidx.Add( 1 + m_VectorCount );
                m_vidx.Add( 3 + m_VectorCount );
                m_vidx.Add( 3 + m_VectorCount );
                m_vidx.Add( 2 + m_VectorCount );
                m_vidx.Add( 0 + m_VectorCount );
            }

            bright = 0;
            if (r_up != 0) bright++;
            if (r_left != 0) bright++;
            if (r_ulp != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            bright = 0;
            if (r_down != 0) bright++;
            if (r_left != 0) bright++;
            if (r_ldp != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            bright = 0;
            if (r_up != 0) bright++;
            if (r_right != 0) bright++;
            if (r_urp != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            bright = 0;
            if (r_down != 0) bright++;
            if (r_right != 0) bright++; 
            if (r_drp != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            m_VectorCount += 4;
        }
        else if ((Around & (int)FaceEnmue.FRONT) != 0)
        {
            // The front face on x = +0.5 takes u from the hashed z and v from the hashed y, and
            // reads neighbours in the slice at tx+1.
            cuv.x = z * 0.25f;
            cuv.y = y * 0.25f;

            for (int i = 0; i < m_FrontMeshPosData.Length; ++i)
            {
                m_vpos.Add(m_FrontMeshPosData[i] + pos);
                m_vuv.Add(m_FrontMeshUVData[i] + cuv);
            }

            short f_up = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty - 1, tz);
            short f_down = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty + 1, tz);
            short f_left = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty, tz - 1);
            short f_right = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty, tz + 1);

            short f_ulp = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty - 1, tz - 1);
            short f_ldp = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty + 1, tz - 1);
            short f_urp = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty - 1, tz + 1);
            short f_drp = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty + 1, tz + 1);

            // Same diagonal rule and index order as the right face.
            if ((f_right != 0 && f_down != 0) || (f_up != 0 && f_left != 0))
            {
                m_vidx.Add( 0 + m_VectorCount );
                m_vidx.Add( 1 + m_VectorCount );
                m_vidx.Add( 2 + m_VectorCount );
                m_vidx.Add( 1 + m_VectorCount );
                m_vidx.Add( 3 + m_VectorCount );
                m_vidx.Add( 2 + m_VectorCount );
            }
            else
            {
                m_vidx.Add( 0 + m_VectorCount );
                m_vidx.Add( 1 + m_VectorCount );
                m_vidx.Add( 3 + m_VectorCount );
                m_vidx.Add( 3 + m_VectorCount );
                m_vidx.Add( 2 + m_VectorCount );
                m_vidx.Add( 0 + m_VectorCount );
            }

            bright = 0;
            if (f_up != 0) bright++;
            if (f_left != 0) bright++;
            if (f_ulp != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            bright = 0;
            if (f_down != 0) bright++;
            if (f_left != 0) bright++;
            if (f_ldp != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            bright = 0;
            if (f_up != 0) bright++;
            if (f_right != 0) bright++;
            if (f_urp != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            bright = 0;
            if (f_down != 0) bright++;
            if (f_right != 0) bright++;
            if (f_drp != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);
            
            m_VectorCount += 4;
        }
        // Outside the else-if chain, so a mask with BACK and one earlier face bit yields two faces
        // from one call, each on its own four vertices.
        if ((Around & (int)FaceEnmue.BACK) != 0)
        {
            // The back face on x = -0.5 shifts u by -z*0.25 and reads neighbours in the slice at
            // tx-1.
            cuv.x = -z * 0.25f;
            cuv.y = y * 0.25f;

            for (int i = 0; i < m_BackMeshPosData.Length; ++i)
            {
                m_vpos.Add(m_BackMeshPosData[i] + pos);
                m_vuv.Add(m_BackMeshUVData[i] + cuv);
            }

            short b_up = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty - 1, tz);
            short b_down = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty + 1, tz);
            short b_left = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty, tz - 1);
            short b_right = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty, tz + 1);

            short b_ulp = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty - 1, tz - 1);
            short b_ldp = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty + 1, tz - 1);
            short b_urp = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty - 1, tz + 1);
            short b_drp = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty + 1, tz + 1);

            // Right and down, or up and left, occupied gives the 1-2 split; otherwise the 0-3
            // split is used. Triangle winding is the reverse of the front face's, matching the
            // opposite plane.
            if ((b_right != 0 && b_down != 0) || (b_up != 0 && b_left != 0))
            {
                m_vidx.Add( 0 + m_VectorCount );
                m_vidx.Add( 2 + m_VectorCount );
                m_vidx.Add( 1 + m_VectorCount );
                m_vidx.Add( 1 + m_VectorCount );
                m_vidx.Add( 2 + m_VectorCount );
                m_vidx.Add( 3 + m_VectorCount );
            }
            else
            {
                m_vidx.Add( 0 + m_VectorCount );
                m_vidx.Add( 2 + m_VectorCount );
                m_vidx.Add( 3 + m_VectorCount );
                m_vidx.Add( 0 + m_VectorCount );
                m_vidx.Add( 3 + m_VectorCount );
                m_vidx.Add( 1 + m_VectorCount );
            }

            bright = 0;
            if (b_up != 0) bright++;
            if (b_left != 0) bright++;
            if (b_ulp != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            bright = 0;
            if (b_down != 0) bright++;
            if (b_left != 0) bright++;
            if (b_ldp != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            bright = 0;
            if (b_up != 0) bright++;
            if (b_right != 0) bright++;
            if (b_urp != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            bright = 0;
            if (b_down != 0) bright++;
            if (b_right != 0) bright++; if (b_drp != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            m_VectorCount += 4;
        }
    }

    /// <summary>
    /// Add Cube Mesh2
    /// </summary>
    public void AddMeshSingel(int x, int y, int z, int Around)
    {
        // Same face selection, neighbour reads, diagonal choice and tints as
        // AddMesh(int,int,int,int), but every face gets the whole-texture UVs from m_MeshUVData
        // with no per-cube shift.
        int tx = x;
        int ty = y;
        int tz = z;

        Vector3 pos = new Vector3(x, y, z);
        x = x % 4;
        y = y % 4;
        z = z % 4;

        int bright = 0;
        if ((Around & (int)FaceEnmue.UP) != 0)
        {
            for (int i = 0; i < m_TopMeshPosData.Length; ++i)
            {
                m_vpos.Add(m_TopMeshPosData[i] + pos);
                // Corner i takes m_MeshUVData[i], so the full texture covers the face in the same
                // corner order as the position table.
                m_vuv.Add(m_MeshUVData[i]);
            }

            short b_left = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty + 1, tz);
            short b_right = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty + 1, tz);
            short b_front = WorldGeneraterManager.Inst().GetTileData(tx, ty + 1, tz - 1);
            short b_back = WorldGeneraterManager.Inst().GetTileData(tx, ty + 1, tz + 1);

            short b_luing = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty + 1, tz - 1);
            short b_ruing = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty + 1, tz - 1);
            short b_lubg = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty + 1, tz + 1);
            short b_rubg = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty + 1, tz + 1);

            if ((b_back != 0 && b_front == 0 && b_left != 0 && b_right == 0) || (b_back == 0 && b_front != 0 && b_left == 0 && b_right != 0))
            {
                m_vidx.Add( 0 + m_VectorCount );
                m_vidx.Add( 3 + m_VectorCount );
                m_vidx.Add( 1 + m_VectorCount );
                m_vidx.Add( 2 + m_VectorCount );
                m_vidx.Add( 3 + m_VectorCount );
                m_vidx.Add( 0 + m_VectorCount );
            }
            else
            {
                m_vidx.Add( 0 + m_VectorCount );
                m_vidx.Add( 2 + m_VectorCount );
                m_vidx.Add( 1 + m_VectorCount );
                m_vidx.Add( 1 + m_VectorCount );
                m_vidx.Add( 2 + m_VectorCount );
                m_vidx.Add( 3 + m_VectorCount );
            }

            bright = 0;
            if (b_left != 0) bright++;
            if (b_front != 0) bright++;
            if (b_luing != 0) bright++;
            m_vColor.Add(m_TopShdowColor[bright]);

            bright = 0;
            if (b_right != 0) bright++;
            if (b_front != 0) bright++;
            if (b_ruing != 0) bright++;
            m_vColor.Add(m_TopShdowColor[bright]);

            bright = 0;
            if (b_left != 0) bright++;
            if (b_back != 0) bright++; 
            if (b_lubg != 0) bright++;
            m_vColor.Add(m_TopShdowColor[bright]);

            bright = 0;
            if (b_right != 0) bright++;
            if (b_back != 0) bright++; 
            if (b_rubg != 0) bright++;
            m_vColor.Add(m_TopShdowColor[bright]);

            m_VectorCount += 4;
        }
        else if ((Around & (int)FaceEnmue.DOWN) != 0)
        {
            for (int i = 0; i < m_BottomMeshPosData.Length; ++i)
            {
                m_vpos.Add(m_BottomMeshPosData[i] + pos);
                m_vuv.Add(m_MeshUVData[i]); 
            }

            m_vidx.Add( 0 + m_VectorCount );
            m_vidx.Add( 1 + m_VectorCount );
            m_vidx.Add( 2 + m_VectorCount );
            m_vidx.Add( 1 + m_VectorCount );
            m_vidx.Add( 3 + m_VectorCount );
            m_vidx.Add( 2 + m_VectorCount );

            m_VectorCount += 4;

            short d_left = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty - 1, tz);
            short d_right = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty - 1, tz);
            short d_front = WorldGeneraterManager.Inst().GetTileData(tx, ty - 1, tz - 1);
            short d_back = WorldGeneraterManager.Inst().GetTileData(tx, ty - 1, tz + 1);

            short d_luing = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty - 1, tz - 1);
            short d_ruing = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty - 1, tz - 1);
            short d_lubg = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty - 1, tz + 1);
            short d_rubg = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty - 1, tz + 1);

            bright = 0;
            if (d_left != 0) bright++;
            if (d_front != 0) bright++;
            if (d_luing != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            bright = 0;
            if (d_right != 0) bright++;
            if (d_front != 0) bright++;
            if (d_ruing != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            bright = 0;
            if (d_left != 0) bright++;
            if (d_back != 0) bright++;
            if (d_lubg != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            bright = 0;
            if (d_right != 0) bright++;
            if (d_back != 0) bright++;
            if (d_rubg != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);
        }
        else if ((Around & (int)FaceEnmue.LEFT) != 0)
        {
            for (int i = 0; i < m_LeftMeshPosData.Length; ++i)
            {
                m_vpos.Add(m_LeftMeshPosData[i] + pos);
                m_vuv.Add(m_MeshUVData[i]);
            }

            short l_up = WorldGeneraterManager.Inst().GetTileData(tx, ty - 1, tz + 1);
            short l_down = WorldGeneraterManager.Inst().GetTileData(tx, ty + 1, tz + 1);
            short l_left = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty, tz + 1);
            short l_right = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty, tz + 1);

            short l_ulp = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty - 1, tz + 1);
            short l_ldp = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty + 1, tz + 1);
            short l_urp = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty - 1, tz + 1);
            short l_drp = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty + 1, tz + 1);

            if ((l_up != 0 && l_right != 0) || (l_down != 0 && l_left != 0))
            {
                m_vidx.Add( 3 + m_VectorCount );
                m_vidx.Add( 0 + m_VectorCount );
                m_vidx.Add( 2 + m_VectorCount );
                m_vidx.Add( 3 + m_VectorCount );
                m_vidx.Add( 1 + m_VectorCount );
                m_vidx.Add( 0 + m_VectorCount );
            }
            else
            {
                m_vidx.Add( 0 + m_VectorCount );
                m_vidx.Add( 2 + m_VectorCount );
                m_vidx.Add( 1 + m_VectorCount );
                m_vidx.Add( 1 + m_VectorCount );
                m_vidx.Add( 2 + m_VectorCount );
                m_vidx.Add( 3 + m_VectorCount );
            }

            bright = 0;
            if (l_up != 0) bright++;
            if (l_left != 0) bright++;
            if (l_ulp != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            bright = 0;
            if (l_down != 0) bright++;
            if (l_left != 0) bright++;
            if (l_ldp != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            bright = 0;
            if (l_up != 0) bright++;
            if (l_right != 0) bright++;
            if (l_urp != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            bright = 0;
            if (l_down != 0) bright++;
            if (l_right != 0) bright++;
            if (l_drp != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            m_VectorCount += 4;
        }
        else if ((Around & (int)FaceEnmue.RIGHT) != 0)
        {
            for (int i = 0; i < m_RightMeshPosData.Length; ++i)
            {
                m_vpos.Add(m_RightMeshPosData[i] + pos);
                m_vuv.Add(m_MeshUVData[i]);
            }

            short r_up = WorldGeneraterManager.Inst().GetTileData(tx, ty - 1, tz - 1);
            short r_down = WorldGeneraterManager.Inst().GetTileData(tx, ty + 1, tz - 1);
            short r_left = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty, tz - 1);
            short r_right = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty, tz - 1);

            short r_ulp = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty - 1, tz - 1);
            short r_ldp = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty + 1, tz - 1);
            short r_urp = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty - 1, tz - 1);
            short r_drp = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty + 1, tz - 1);

            if ((r_right != 0 && r_down != 0) || (r_up != 0 && r_left != 0))
            {
                m_vidx.Add( 0 + m_VectorCount );
                m_vidx.Add( 1 + m_VectorCount );
                m_vidx.Add( 2 + m_VectorCount );
                m_vidx.Add( 1 + m_VectorCount );
                m_vidx.Add( 3 + m_VectorCount );
                m_vidx.Add( 2 + m_VectorCount );
            }
            else
            {
                m_vidx.Add( 0 + m_VectorCount );
                m_vidx.Add( 1 + m_VectorCount );
                m_vidx.Add( 3 + m_VectorCount );
                m_vidx.Add( 3 + m_VectorCount );
                m_vidx.Add( 2 + m_VectorCount );
                m_vidx.Add( 0 + m_VectorCount );
            }

            bright = 0;
            if (r_up != 0) bright++;
            if (r_left != 0) bright++;
            if (r_ulp != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            bright = 0;
            if (r_down != 0) bright++;
            if (r_left != 0) bright++;
            if (r_ldp != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            bright = 0;
            if (r_up != 0) bright++;
            if (r_right != 0) bright++;
            if (r_urp != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            bright = 0;
            if (r_down != 0) bright++;
            if (r_right != 0) bright++;
            if (r_drp != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            m_VectorCount += 4;
        }
        else if ((Around & (int)FaceEnmue.FRONT) != 0)
        {
            for (int i = 0; i < m_FrontMeshPosData.Length; ++i)
            {
                m_vpos.Add(m_FrontMeshPosData[i] + pos);
                m_vuv.Add(m_MeshUVData[i]);
            }

            short f_up = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty - 1, tz);
            short f_down = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty + 1, tz);
            short f_left = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty, tz - 1);
            short f_right = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty, tz + 1);

            short f_ulp = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty - 1, tz - 1);
            short f_ldp = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty + 1, tz - 1);
            short f_urp = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty - 1, tz + 1);
            short f_drp = WorldGeneraterManager.Inst().GetTileData(tx + 1, ty + 1, tz + 1);

            if ((f_right != 0 && f_down != 0) || (f_up != 0 && f_left != 0))
            {
                m_vidx.Add( 0 + m_VectorCount );
                m_vidx.Add( 1 + m_VectorCount );
                m_vidx.Add( 2 + m_VectorCount );
                m_vidx.Add( 1 + m_VectorCount );
                m_vidx.Add( 3 + m_VectorCount );
                m_vidx.Add( 2 + m_VectorCount );
            }
            else
            {
                m_vidx.Add( 0 + m_VectorCount );
                m_vidx.Add( 1 + m_VectorCount );
                m_vidx.Add( 3 + m_VectorCount );
                m_vidx.Add( 3 + m_VectorCount );
                m_vidx.Add( 2 + m_VectorCount );
                m_vidx.Add( 0 + m_VectorCount );
            }

            bright = 0;
            if (f_up != 0) bright++;
            if (f_left != 0) bright++;
            if (f_ulp != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            bright = 0;
            if (f_down != 0) bright++;
            if (f_left != 0) bright++;
            if (f_ldp != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            bright = 0;
            if (f_up != 0) bright++;
            if (f_right != 0) bright++;
            if (f_urp != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            bright = 0;
            if (f_down != 0) bright++;
            if (f_right != 0) bright++;
            if (f_drp != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            m_VectorCount += 4;
        }
        // As in AddMesh, BACK is tested outside the chain and can add a second face.
        if ((Around & (int)FaceEnmue.BACK) != 0)
        {
            for (int i = 0; i < m_BackMeshPosData.Length; ++i)
            {
                m_vpos.Add(m_BackMeshPosData[i] + pos);
                m_vuv.Add(m_MeshUVData[i]);
            }

            short b_up = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty - 1, tz);
            short b_down = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty + 1, tz);
            short b_left = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty, tz - 1);
            short b_right = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty, tz + 1);

            short b_ulp = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty - 1, tz - 1);
            short b_ldp = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty + 1, tz - 1);
            short b_urp = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty - 1, tz + 1);
            short b_drp = WorldGeneraterManager.Inst().GetTileData(tx - 1, ty + 1, tz + 1);

            if ((b_right != 0 && b_down != 0) || (b_up != 0 && b_left != 0))
            {
                m_vidx.Add( 0 + m_VectorCount );
                m_vidx.Add( 2 + m_VectorCount );
                m_vidx.Add( 1 + m_VectorCount );
                m_vidx.Add( 1 + m_VectorCount );
                m_vidx.Add( 2 + m_VectorCount );
                m_vidx.Add( 3 + m_VectorCount );
            }
            else
            {
                m_vidx.Add( 0 + m_VectorCount );
                m_vidx.Add( 2 + m_VectorCount );
                m_vidx.Add( 3 + m_VectorCount );
                m_vidx.Add( 0 + m_VectorCount );
                m_vidx.Add( 3 + m_VectorCount );
                m_vidx.Add( 1 + m_VectorCount );
            }

            bright = 0;
            if (b_up != 0) bright++;
            if (b_left != 0) bright++;
            if (b_ulp != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            bright = 0;
            if (b_down != 0) bright++;
            if (b_left != 0) bright++;
            if (b_ldp != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            bright = 0;
            if (b_up != 0) bright++;
            if (b_right != 0) bright++;
            if (b_urp != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            bright = 0;
            if (b_down != 0) bright++;
            if (b_right != 0) bright++;
            if (b_drp != 0) bright++;
            m_vColor.Add(m_ShdowColor[bright]);

            m_VectorCount += 4;
        }
    }

    /// <summary>
    /// 标记重建网格
    /// </summary>
    public void BuildMesh()
    {
        // Only marks the mesh as dirty. The buffers are copied into tileMesh on the next
        // FixedUpdate or LateUpdate, so Add calls made before then are included.
        m_MeshRebuild = true;
    }

    /// <summary>
    /// Uploads the buffers once BuildMesh has flagged them. LateUpdate holds the same code, and
    /// whichever runs first after the flag is set does the work and clears it, so a frame with no
    /// physics step still gets its rebuild.
    /// </summary>
    void FixedUpdate()
    {
        if (m_MeshRebuild)
        {
            // Clearing first drops the old triangle list before a possibly smaller vertex array is
            // assigned; vertices then go in before triangles, so the new indices are checked
            // against the new vertex count.
            tileMesh.Clear();
            // tileMesh keeps Unity's default 16-bit index format, so one tile's buffers can hold
            // at most 65535 vertices.
            tileMesh.vertices = m_vpos.ToArray();
            tileMesh.uv = m_vuv.ToArray();
            tileMesh.triangles = m_vidx.ToArray();
            // Mesh.colors needs one entry per vertex; the face builders keep that count by adding
            // four colours per face.
            tileMesh.colors = m_vColor.ToArray();
            // Bounds are recomputed from the new vertices, so culling uses the current extents.
            tileMesh.RecalculateBounds();

            // Disabling the collider, re-assigning sharedMesh and enabling it again makes the
            // collider take the changed geometry; water and corner tiles skip this.
            if (m_MeshColler)
            {
                m_mCollider.enabled = false;
                m_mCollider.sharedMesh = tileMesh;
                m_mCollider.enabled = true;
            }
            // Clearing the flag here keeps LateUpdate from uploading the same buffers again in
            // this frame.
            m_MeshRebuild = false;
        }
    }

    /// <summary>
    /// Runs every rendered frame, so a BuildMesh call made during Update is uploaded in that
    /// frame's LateUpdate unless FixedUpdate has already done it.
    /// </summary>
    void LateUpdate()
    {
        if (m_MeshRebuild)
        {
            tileMesh.Clear();
            tileMesh.vertices = m_vpos.ToArray();
            tileMesh.uv = m_vuv.ToArray();
            tileMesh.triangles = m_vidx.ToArray();
            tileMesh.colors = m_vColor.ToArray();
            tileMesh.RecalculateBounds();

            if (m_MeshColler)
            {
                m_mCollider.enabled = false;
                m_mCollider.sharedMesh = tileMesh;
                m_mCollider.enabled = true;
            }
            m_MeshRebuild = false;
        }
    }
}

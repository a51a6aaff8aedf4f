/// <summary>
/// Face bits of the occlusion mask from WorldGeneraterManager.VoxelPredictOcclusionAt.
/// </summary>
public enum FaceEnmue
{
	FRONT = 1 << 0,
	BACK = 1 << 1,
	LEFT = 1 << 2,
	RIGHT = 1 << 3,
	UP = 1 << 4,
	DOWN = 1 << 5,
}

using UnityEngine;

/// <summary>
/// Debris effect of a block hit; its pieces take the texture of the block that was hit.
/// </summary>
public class BlockHitSfx : MonoBehaviour
{
	Renderer m_Renderer = null;

	public void SetTileTexture(Texture texture)
	{
		if (m_Renderer == null)
			m_Renderer = GetComponent<Renderer>();

		if (m_Renderer == null || m_Renderer.material == null)
			return;

		m_Renderer.material.mainTexture = texture;
	}
}

// Stand-in for the Unity engine (UnityEngine): Animator. There are no animation clips: it keeps the
// state played and the parameters set, and animates nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
		readonly Dictionary<int, string> m_States = new Dictionary<int, string>();
		float m_Speed = 1f;

		Animator() { }

		public float speed { get { return m_Speed; } set { m_Speed = value; } }

		public void Play(string stateName) { Play(stateName, -1); }

		public void Play(string stateName, int layer) { m_States[layer < 0 ? 0 : layer] = stateName; }

		public void ForceStateNormalizedTime(float normalizedTime) { }

		public void SetBool(string name, bool value) { m_Parameters[name] = value; }

		public void SetInteger(string name, int value) { m_Parameters[name] = value; }

		// Layers come from an animator controller asset; there is none, so no layer has a name.
		public int GetLayerIndex(string layerName) { return -1; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
	}

	// The state's clip length: no clip, so 0.
	public struct AnimatorStateInfo
	{
		public float length { get { return 0f; } }
	}
}

// Stand-in for the Unity engine (UnityEngine): audio types. They hold their values and play nothing.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		AudioClip() { }

		// A placeholder clip has no samples.
		public float length { get { return 0f; } }
	}

	public sealed class AudioListener : Behaviour
	{
		AudioListener() { }

		public static float volume { get; set; }
	}

	public sealed class AudioSource : Behaviour
	{
		AudioClip m_Clip;

		AudioSource() { }

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
	}
}

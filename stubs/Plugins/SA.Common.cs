// Stand-in for Stan's Assets SA.Common: the Singleton pattern and the Result model; plus a helper making the local player's ids.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace SA.Common.Pattern
{
	public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		static T mInstance;

		// The one in the scene, else a new game object with the component, kept across scene loads.
		public static T Instance
		{
			get
			{
				if (!mInstance)
				{
					mInstance = FindObjectOfType(typeof(T)) as T;
					if (!mInstance)
					{
						GameObject go = new GameObject(typeof(T).Name);
						mInstance = go.AddComponent<T>();
						DontDestroyOnLoad(go);
					}
				}
				return mInstance;
			}
		}
	}
}

namespace SA.Common.Models
{
	public class Result
	{
		internal Result(bool succeeded) { IsSucceeded = succeeded; }

		public bool IsSucceeded { get; }
	}
}

// Ids for the one player of this machine (a person's Google or Facebook account is the same on each of their
// devices): stable per machine name, the same on every data folder, and per salt; tokens are fresh each sign-in.
internal static class LocalIdentity
{
	internal static string Digits(string salt, int count)
	{
		byte[] h = SHA256.HashData(Encoding.UTF8.GetBytes(salt + ":" + Environment.MachineName));
		StringBuilder sb = new StringBuilder();
		for (int i = 0; sb.Length < count; i++) sb.Append(h[i % h.Length] % 10);
		return sb.ToString();
	}

	internal static string NewToken()
	{
		return Guid.NewGuid().ToString("N");
	}
}

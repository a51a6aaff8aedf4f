/*
 * Counts elapsed time and removes its game object once the count passes _time. Start replaces
 * _time with an attached audio clip's length, and Reset sets it anew.
 */
using UnityEngine;

/// <summary>
/// 一定的时间后消除自己
/// </summary>


public class RemoveObjectTime : MonoBehaviour
{
    float _lifetime = 0;
    public float _time = 1f;
    public bool m_remove = false;

    void Start()
    {
        AudioSource audio = GetComponent<AudioSource>();
        if (audio != null && audio.clip != null)
        {
            _time = audio.clip.length;
        }
    }

    void OnEnable()
    {
        // The count restarts each time the object is enabled.
        _lifetime = 0;
    }

    public void Reset(float time)
    {
        _lifetime = 0;
        _time = time;
    }

    // Update is called once per frame
    void Update()
    {
        _lifetime += Time.deltaTime;
        if (_lifetime > _time)
        {
            // A false m_remove routes removal through FN.DestroyObject, otherwise Object.Destroy.
            if (!m_remove)
            {
                FN.DestroyObject(gameObject, false);
            }
            else
            {
                Object.Destroy(gameObject);
            }
        }
    }
}

/*
 * Stores one flag on a game object, false until set through IsActive.
 */
using UnityEngine;



public class ResourcesActive : MonoBehaviour
{
    private bool m_isactive = false;

    public bool IsActive
    {
        get
        {
            return m_isactive;
        }

        set
        {
            m_isactive = value;
        }
    }
}

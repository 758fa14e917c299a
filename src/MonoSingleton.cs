/*
 * Base for Unity components that need one reachable instance. Instance finds an existing active
 * object of type T or, failing that, creates a temporary GameObject carrying T. Awake claims the
 * static slot for the first instance that wakes, and later ones leave it alone.
 */
using UnityEngine;


public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T m_Instance = null;

    public static T Instance
    {
        get
        {
            if(m_Instance == null)
            {
                m_Instance = FindObjectOfType(typeof(T)) as T;
                if (m_Instance == null)
                {
                    m_Instance = new GameObject("Temp Instance of " + typeof(T).ToString(), typeof(T)).GetComponent<T>();

                    if (m_Instance == null)
                    {
                        Debug.LogError("Problem during the creation of " + typeof(T).ToString());
                    }
                }
                else
                {
                    // Reached when Instance is read before the found object's Awake has run. Awake
                    // then sees the slot filled and skips Init, so Init runs once per claimed
                    // instance.
                    m_Instance.Init();
                }
            }            
            return m_Instance;
        }
    }

	protected MonoSingleton () {}

    void Awake()
    {
        if (m_Instance == null)
        {
            m_Instance = this as T;

            m_Instance.Init();
        }
    }

    public virtual void Init() { }

    void OnApplicationQuit()
    {
        // Empties the static slot, so the next Instance read searches or creates again.
        m_Instance = null;
    }
}

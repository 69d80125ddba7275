/*
 * Shared host for coroutines: the getter returns the cached instance, else one found in the scene,
 * else creates a new object kept across scene loads.
 */
using UnityEngine;

public class CorutineProvider : MonoBehaviour
{
    static CorutineProvider _instance;

    public static CorutineProvider instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<CorutineProvider>();

                if (_instance == null)
                {
                    GameObject go = new GameObject("CorutineProvider", typeof(CorutineProvider));
                    _instance = go.GetComponent<CorutineProvider>();
                    DontDestroyOnLoad(_instance);
                }
            }

            return _instance;
        }
    }

    // Use this for initialization
    void Awake()
    {
        // Each newly awakened instance replaces the cached one, so the latest to wake is returned.
        _instance = this;
    }
}

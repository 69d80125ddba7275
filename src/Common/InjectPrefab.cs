// A slot in a layout: while active, it puts an instance of injectPrefab under itself.
using UnityEngine;

public class InjectPrefab : MonoBehaviour
{
    public GameObject injectPrefab;
    public GameObject injectedInstance;

    private void Update()
    {
        if (injectPrefab != null && injectedInstance == null)
        {
            injectedInstance = Instantiate(injectPrefab, transform, false);
        }
    }
}

/*
 * On Awake, instantiates each listed prefab's GameObject unless an active object of that
 * component's type already exists.
 */
using UnityEngine;

public class CheckThingsOnScene : MonoBehaviour
{
    public Component[] neededObjects;

    private void Awake()
    {
        SpawnNeededObjects();
    }

    public void SpawnNeededObjects()
    {
        foreach (var item in neededObjects)
        {
            if (FindObjectOfType(item.GetType()) == null)
            {
                Instantiate(item.gameObject);
            }
        }
    }
}

// An object whose place is kept by a save-transform module: the module it belongs to, the name of
// the prefab it is spawned again from, and the chunk it stands in. It joins its module while it
// exists, so the module's saves find it.
using UnityEngine;

public abstract class AbstractSaveTransform : MonoBehaviour
{
    public AbstractSTModule module;

    public string PrefabName;

    public abstract IVector3Index chunkIndex { get; }

    // Awake covers a copy that is made and then kept inactive until its chunk exists; Start covers
    // a component whose module is set after it was added.
    protected virtual void Awake()
    {
        if (module != null)
        {
            module.Register(this);
        }
    }

    protected virtual void Start()
    {
        if (module != null)
        {
            module.Register(this);
        }
    }

    protected virtual void OnDestroy()
    {
        if (module != null)
        {
            module.Unregister(this);
        }
    }
}

/*
 * Pairs a structure instance with a 2D rectangle and keeps a cached vertical position that mirrors
 * the instance's yPosition, plus a flag recording whether that position was written.
 */
using UnityEngine;

public class AffectedRegion {
    public StructureInstanceData instance;
    public bool wasPosSet;
    public Rect region;
    private float? _posY;
    public bool used;

    public AffectedRegion(StructureInstanceData instance, Rect region) {
        this.instance = instance;
        this.region = region;
    }

    public float posY {
        get {
            if (_posY == null && instance != null)
                _posY = instance.yPosition;
            // Once cached, later changes to instance.yPosition are not seen here; with no instance
            // and nothing set, -float.MaxValue is returned.
            return _posY ?? -float.MaxValue;
        }
        set {
            if (instance != null)
                instance.yPosition = value;
            _posY = value;
            wasPosSet = true;
        }
    }

    public override string ToString ()
    {
        string title = "noname";
        if (instance != null)
            title = instance.prefabID;
        return string.Format ("[AffectedRegion: struct:{0} rect:w{1}h{2}]", title, region.width, region.height);
    }
}

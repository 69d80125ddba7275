/*
 * Serializable offset paired with an index into a group's structuresUsed list.
 */
using UnityEngine;

[System.Serializable]
public class StucturePositioning
{
    public Vector2 offset;
    public int index;

    public StucturePositioning(Vector2 offset, int index)
    {
        this.offset = offset;
        this.index = index;
    }
}

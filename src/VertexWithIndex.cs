/*
 * Pairs a 2D vertex with its index. Is matches only when both agree, using Unity's Vector2
 * equality, which tolerates tiny float differences.
 */
using UnityEngine;

public struct VertexWithIndex {
    public Vector2 vertex;
    public int index;

    public VertexWithIndex(Vector2 vertex, int index) {
        this.vertex = vertex;
        this.index = index;
    }
    public bool Is(VertexWithIndex other) {
        if (other.vertex == this.vertex && other.index == this.index) {
            return true;
        } else {
            return false;
        }
    }
}

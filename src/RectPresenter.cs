/*
 * Draws RectRandomizer's output as a debug view in the Scene view. On start it packs twenty 3 by 3
 * rectangles into a 64 by 64 area at the origin and keeps the container plus every placed
 * rectangle in rects, which OnDrawGizmos outlines on each redraw. The first entry is drawn red,
 * the second cyan and the rest white.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RectPresenter : MonoBehaviour
{
    public List<Rect> rects = new List<Rect>();

    // Start is called before the first frame update
    void Start()
    {
        List<IndexedRect> indexedRects = RectRandomizer.RandomizeRectPositions(new Rect(0, 0, 64, 64), RectRandomizer.GenerateRandomRects(20, 3, 3));
        DebugRandomPlacing(indexedRects);
    }

    IEnumerator Wait(List<IndexedRect> indexedRects)
    {
        yield return new WaitForSeconds(2);

        DebugRandomPlacing(indexedRects);
    }

    void DebugRandomPlacing(List<IndexedRect> indexedRects)
    {
        rects.Clear();
        // The container goes first so it gets the red outline; rectangles flagged toRemove found
        // no space and are left out.
        rects.Add(new Rect(0, 0, 64, 64));
        foreach (IndexedRect indexedRect in indexedRects)
        {
            if(indexedRect.toRemove == false)
                rects.Add(indexedRect.rect);
        }
    }

    void DebugBreaking()
    {
        Rect toBreak = new Rect(-10, -4, 46, 41);
        Rect breaker = new Rect(12, -10, 5, 20);
        rects.Add(toBreak);
        rects.Add(breaker);
        // This order draws toBreak in red, breaker in cyan and the four pieces in white.
        rects.AddRange(RectRandomizer.BreakRect(toBreak, breaker));
    }

    public void DrawThis(List<Rect> rectToDraw)
    {
        rects.Clear();
        rects.AddRange(rectToDraw);
    }

    private void OnDrawGizmos()
    {
        if (rects.Count < 1)
            return;

        DrawDebugRect(rects[0], Color.red, Time.deltaTime);
        for (int i = 1; i < rects.Count; i++)
        {
            Color color = i <= 1 ? Color.cyan : Color.white;
            DrawDebugRect(rects[i], color, Time.deltaTime);
        }
    }

    /// <summary>
    /// Rect.y is treated as the top edge, with the outline extending down to y minus height, which
    /// matches how RectRandomizer places rectangles.
    /// </summary>
    public void DrawDebugRect(Rect rectangle, Color color, float duration)
    {
        Debug.DrawLine(new Vector3(rectangle.x, rectangle.y), new Vector3(rectangle.x + rectangle.width, rectangle.y), color, duration);
        Debug.DrawLine(new Vector3(rectangle.x + rectangle.width, rectangle.y), new Vector3(rectangle.x + rectangle.width, rectangle.y - rectangle.height), color, duration);
        Debug.DrawLine(new Vector3(rectangle.x + rectangle.width, rectangle.y - rectangle.height), new Vector3(rectangle.x, rectangle.y - rectangle.height), color, duration);
        Debug.DrawLine(new Vector3(rectangle.x, rectangle.y - rectangle.height), new Vector3(rectangle.x, rectangle.y), color, duration);
    }
}

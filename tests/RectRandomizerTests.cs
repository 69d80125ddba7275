/*
 * Checks that RectRandomizer packs rectangles inside a container without overlap and splits a
 * rectangle around another one. A Rect here keeps x as its left edge and y as its top edge, and it
 * reaches down to y minus height, so the container spans y from 0 to -64.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RectRandomizerTests
{
    [Fact]
    public void PacksRectanglesInsideTheContainerWithoutOverlap()
    {
        Rect container = new Rect(0, 0, 64, 64);
        // The fifth size is 70 wide and cannot fit in 64, so it is returned marked toRemove
        // instead of being dropped.
        List<Rect> sizes = new List<Rect> { new Rect(0, 0, 20, 30), new Rect(0, 0, 10, 10), new Rect(0, 0, 25, 5), new Rect(0, 0, 8, 12), new Rect(0, 0, 70, 4) };

        List<IndexedRect> placed = RectRandomizer.RandomizeRectPositions(container, sizes);

        Assert.Equal(5, placed.Count);
        Assert.True(placed.Single(r => r.index == 4).toRemove);
        List<Rect> kept = placed.Where(r => !r.toRemove).Select(r => r.rect).ToList();
        Assert.Equal(4, kept.Count);
        foreach (Rect r in kept)
        {
            Assert.True(r.x >= 0 && r.x + r.width <= 64 && r.y <= 0 && r.y - r.height >= -64, r.ToString());
        }
        for (int i = 0; i < kept.Count; i++)
        {
            for (int j = i + 1; j < kept.Count; j++)
            {
                bool apart = kept[i].x + kept[i].width <= kept[j].x || kept[j].x + kept[j].width <= kept[i].x
                    || kept[i].y - kept[i].height >= kept[j].y || kept[j].y - kept[j].height >= kept[i].y;
                Assert.True(apart, kept[i] + " overlaps " + kept[j]);
            }
        }
    }

    [Fact]
    public void BreakRectLeavesFourPiecesAroundTheBreaker()
    {
        List<Rect> pieces = RectRandomizer.BreakRect(new Rect(0, 0, 64, 64), new Rect(10, -5, 3, 3));

        // The breaker covers x 10 to 13 and y -5 to -8, giving four pieces: left x 0–10 at full
        // height, top x 10–64 from 0 to -5, right x 13–64 from -5 to -64, and below x 10–13 from
        // -8 to -64.
        Assert.Equal(new[] { new Rect(0, 0, 10, 64), new Rect(10, 0, 54, 5), new Rect(13, -5, 51, 59), new Rect(10, -8, 3, 56) }, pieces);
    }
}

/*
 * Places rectangles at random without overlap inside a container. They are sorted largest area
 * first, and each goes to a random spot in the first free region larger on both sides; that region
 * is then swapped for the pieces BreakRect leaves around it. Y is the top edge and rectangles grow
 * downward. Lists are reordered and changed in place.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class IndexedRect
{
    public int index;
    public Rect rect;
    [NonSerialized]
    public bool toRemove;

    public IndexedRect(int index, Rect rect)
    {
        this.index = index;
        this.rect = rect;
        toRemove = false;
    }

    public void SetRect(float x, float y)
    {
        rect = new Rect(x, y, rect.width, rect.height);
    }

    override public string ToString()
    {
        return string.Format("{0} {1}", rect.ToString(), toRemove);
    }
}

public class RectRandomizer
{
    /// <summary>
    /// Shared cursor into the sorted list, reset by each RandomizeRectPositions call, so two
    /// packings must not run at once.
    /// </summary>
    static int indexOfRect = 0;

    public static List<IndexedRect> RandomizeRectPositions(Rect container, List<IndexedRect> toRandomize)
    {
        // The area difference is cast to int, so areas differing by less than 1 compare equal;
        // areas of 9 and 9.5 give 0.
        toRandomize.Sort((rectA, rectB) => (int)(rectB.rect.height * rectB.rect.width - rectA.rect.height * rectA.rect.width));
        indexOfRect = 0;
        List<Rect> containers = new List<Rect>();
        containers.Add(container);
        FindPlaceAndDivideRect(containers, toRandomize);
        return toRandomize;
    }

    public static List<IndexedRect> RandomizeRectPositions(Rect container, List<Rect> toRandomize)
    {
        List<IndexedRect> indexedRects = new List<IndexedRect>();
        for (int i = 0; i < toRandomize.Count; i++)
        {
            indexedRects.Add(new IndexedRect(i, toRandomize[i]));
        }

        return RandomizeRectPositions(container, indexedRects);
    }


    static void FindPlaceAndDivideRect(List<Rect> containers, List<IndexedRect> possibleRects)
    {
        if (indexOfRect >= possibleRects.Count)
            return;
        
        int forFit = -1;

        for (int i = 0; i < containers.Count; i++)
        {
            // The comparison is strict: a region exactly the rectangle's size, or a zero-width
            // leftover piece, is never chosen.
            if (containers[i].width > possibleRects[indexOfRect].rect.width && containers[i].height > possibleRects[indexOfRect].rect.height)
            {
                forFit = i;
                break;
            }   
        }

        if (forFit != -1)
        {
            float widthDispense = containers[forFit].width - possibleRects[indexOfRect].rect.width;
            float heightDispense = containers[forFit].height - possibleRects[indexOfRect].rect.height;

            // A 3 by 3 rectangle in the 64 by 64 container has 61 to spare, so x falls in 0..61
            // and the top edge in 0..-61.
            possibleRects[indexOfRect].SetRect(UnityEngine.Random.Range(containers[forFit].x, containers[forFit].x + widthDispense),
                                               containers[forFit].y - UnityEngine.Random.Range(0, heightDispense));

            List<Rect> trash = BreakRect(containers[forFit], possibleRects[indexOfRect].rect);
            containers.RemoveAt(forFit);
            containers.AddRange(trash);
        }
        else
        {
            possibleRects[indexOfRect].toRemove = true;
        }

        indexOfRect++;

        // Recursion depth equals the number of rectangles.
        FindPlaceAndDivideRect(containers, possibleRects);
    }

    /// <summary>
    /// Splits toBreak around breaker into four pieces: a left strip, a strip above breaker, a strip
    /// to its right and one below it. For example, (0,0,64,64) broken by (10,-5,3,3) gives
    /// (0,0,10,64), (10,0,54,5), (13,-5,51,59) and (10,-8,3,56).
    /// </summary>
    public static List<Rect> BreakRect(Rect toBreak, Rect breaker)
    {
        List<Rect> rects = new List<Rect>();
        rects.Add(new Rect(toBreak.x, toBreak.y, breaker.x - toBreak.x, toBreak.height));
        rects.Add(new Rect(breaker.x, toBreak.y,
                           toBreak.width - rects[0].width, toBreak.y - breaker.y));
        rects.Add(new Rect(breaker.x + breaker.width, breaker.y,
                           toBreak.width - rects[0].width - breaker.width, toBreak.height - rects[1].height));
        rects.Add(new Rect(breaker.x, breaker.y - breaker.height,
                           breaker.width, rects[2].height - breaker.height));

        return rects;
    }

    public static List<Rect> GenerateRandomRects(int count, float minSize, float maxSize)
    {
        List<Rect> rects = new List<Rect>();
        for (int i = 0; i < count; i++)
        {
            rects.Add(new Rect(0, 0, UnityEngine.Random.Range(minSize, maxSize), UnityEngine.Random.Range(minSize, maxSize)));
        }

        return rects;
    }
}

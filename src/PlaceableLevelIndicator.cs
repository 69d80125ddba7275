/*
 * Star rating for a placeable. SetMaxLevel hides the stars above the maximum. SetLevel lights the
 * filled child of the first level stars and clears the rest.
 */
using UnityEngine;

public class PlaceableLevelIndicator : MonoBehaviour
{
    private GameObject[] fullStars;
    public GameObject[] stars = new GameObject[5];
    private bool setFullStars;
    /// <summary>
    /// Caches the filled-star objects once; later calls return at once.
    /// </summary>
    private void GetFullStars()
    {
        if(setFullStars)
        {
            return;
        }

        fullStars = new GameObject[stars.Length];
        for (int i = 0; i < stars.Length; i++)
        {
            // Each star must have at least one child, and the first child is taken as its filled
            // image.
            fullStars[i] = stars[i].transform.GetChild(0).gameObject;
        }
        setFullStars = true;
    }
    public void SetLevel(int level)
    {
        GetFullStars();
        // Turns the 1-based level into the last lit index: level 3 lights indexes 0 to 2, and
        // level 0 lights none.
        level--;
        for (int i =0; i<fullStars.Length; i++)
        {
            if(i <= level)
            {
                fullStars[i].SetActive(true);
            }
            else
            {
                fullStars[i].SetActive(false);
            }
        }
    }

    public void SetMaxLevel(int maxLevel)
    {
        for(int i = 0; i< stars.Length; i++)
        {
            stars[i].SetActive(true);
            // With maxLevel 3, indexes 3 and 4 fail this test and are hidden.
            if(i+1 > maxLevel)
            {
                stars[i].SetActive(false);
            }
        }
    }
}

// Stand-in for TextureScale, the Unity community script that rescales a readable Texture2D in
// place. Only Point (nearest pixel) is called.
using UnityEngine;

public class TextureScale
{
    public static void Point(Texture2D tex, int newWidth, int newHeight)
    {
        int oldWidth = tex.width;
        int oldHeight = tex.height;
        Color[] oldPixels = tex.GetPixels();
        Color[] newPixels = new Color[newWidth * newHeight];
        float ratioX = (float)oldWidth / newWidth;
        float ratioY = (float)oldHeight / newHeight;
        for (int y = 0; y < newHeight; y++)
        {
            int oldY = Mathf.Min(oldHeight - 1, (int)(y * ratioY));
            for (int x = 0; x < newWidth; x++)
            {
                int oldX = Mathf.Min(oldWidth - 1, (int)(x * ratioX));
                newPixels[y * newWidth + x] = oldPixels[oldY * oldWidth + oldX];
            }
        }
        tex.Resize(newWidth, newHeight);
        tex.SetPixels(newPixels);
        tex.Apply();
    }
}

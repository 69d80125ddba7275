// Drawing on textures and pixel arrays for the sector drawer: lines and flood fills.
using System.Collections.Generic;
using UnityEngine;

namespace WorldGenerator
{
    public static class TextureExtensions
    {
        // A Bresenham line; with a radius, a square of 2 * radius + 1 pixels at each step.
        public static void DrawLine(this Texture2D texture, Vector2i from, Vector2i to, Color color, int radius = 0)
        {
            // dy is kept negative so that error = dx + dy weighs steps on both axes; from (0,0) to
            // (4,2) this gives dx 4, dy -2, error 2, and the loop draws (0,0), (1,1), (2,1),
            // (3,2), (4,2).
            int dx = Mathf.Abs(to.x - from.x);
            int dy = -Mathf.Abs(to.y - from.y);
            int sx = from.x < to.x ? 1 : -1;
            int sy = from.y < to.y ? 1 : -1;
            int error = dx + dy;
            int x = from.x;
            int y = from.y;

            // Each square is painted before the end test, so both endpoints are drawn and a line
            // of zero length draws a single square.
            while (true)
            {
                for (int i = x - radius; i <= x + radius; i++)
                {
                    for (int j = y - radius; j <= y + radius; j++)
                    {
                        texture.SetPixel(i, j, color);
                    }
                }

                if (x == to.x && y == to.y)
                {
                    break;
                }

                // The doubled error is tested against both axes, so one step can move x and y
                // together on a diagonal.
                int error2 = 2 * error;
                if (error2 >= dy)
                {
                    error += dy;
                    x += sx;
                }
                if (error2 <= dx)
                {
                    error += dx;
                    y += sy;
                }
            }
        }

        public static void FloodFillArea(this Texture2D texture, int x, int y, Color color)
        {
            // The fill works on a copy of the pixels, which SetPixels writes back as a whole;
            // Apply is not called here, so sending the result to the GPU is left to the caller.
            Color[] pixels = texture.GetPixels();
            pixels.FloodFillColors(texture.width, texture.height, x, y, color);
            texture.SetPixels(pixels);
        }

        // Paints the 4-connected area of the start pixel's colour, so one-pixel lines bound it.
        public static void FloodFillColors(this Color[] pixels, int width, int height, int x, int y, Color color)
        {
            // A start pixel outside the array does nothing.
            if (x < 0 || y < 0 || x >= width || y >= height)
            {
                return;
            }

            Color area = pixels[y * width + x];
            // Filling with the area's own colour returns at once; otherwise every recoloured pixel
            // would still match the area and be pushed again without end.
            if (area == color)
            {
                return;
            }

            Stack<int> stack = new Stack<int>();
            // A pixel is recoloured when it is pushed, not when popped, so each pixel enters the
            // stack at most once.
            stack.Push(y * width + x);
            pixels[y * width + x] = color;

            while (stack.Count > 0)
            {
                int index = stack.Pop();
                // Turns the index back into coordinates, since index = y * width + x.
                int px = index % width;
                int py = index / width;

                // The bounds checks stop the index from wrapping from the end of one row to the
                // start of the next.
                if (px > 0) Fill(pixels, index - 1, area, color, stack);
                if (px < width - 1) Fill(pixels, index + 1, area, color, stack);
                if (py > 0) Fill(pixels, index - width, area, color, stack);
                if (py < height - 1) Fill(pixels, index + width, area, color, stack);
            }
        }

        static void Fill(Color[] pixels, int index, Color area, Color color, Stack<int> stack)
        {
            if (pixels[index] == area)
            {
                pixels[index] = color;
                stack.Push(index);
            }
        }
    }
}

/*
 * Drawing into a Texture2D pixel by pixel (for the budget chart): filled rectangles and one-pixel
 * lines. Pixels outside the texture are skipped; call Apply afterwards.
 */
using System;
using UnityEngine;

namespace Game.Util
{
	public static class TextureUtil
	{
		public static void DrawFilledRectangle(this Texture2D tex, Rect rect, Color color)
		{
			int xmin = Math.Max(0, (int)rect.xMin);
			int ymin = Math.Max(0, (int)rect.yMin);
			int xmax = Math.Min(tex.width, (int)rect.xMax);
			int ymax = Math.Min(tex.height, (int)rect.yMax);
			for (int y = ymin; y < ymax; y++)
			{
				for (int x = xmin; x < xmax; x++)
				{
					tex.SetPixel(x, y, color);
				}
			}
		}

		public static void DrawLine(this Texture2D tex, Vector2 from, Vector2 to, Color color)
		{
			DrawLine(tex, (int)from.x, (int)from.y, (int)to.x, (int)to.y, color);
		}

		/// <summary>
		/// Bresenham line from (x0, y0) to (x1, y1), both ends included.
		/// </summary>
		public static void DrawLine(this Texture2D tex, int x0, int y0, int x1, int y1, Color color)
		{
			int dx = Math.Abs(x1 - x0), sx = x0 < x1 ? 1 : -1;
			int dy = -Math.Abs(y1 - y0), sy = y0 < y1 ? 1 : -1;
			int err = dx + dy;
			while (true)
			{
				if (x0 >= 0 && y0 >= 0 && x0 < tex.width && y0 < tex.height)
				{
					tex.SetPixel(x0, y0, color);
				}
				if (x0 == x1 && y0 == y1)
				{
					break;
				}
				int e2 = 2 * err;
				if (e2 >= dy)
				{
					err += dy;
					x0 += sx;
				}
				if (e2 <= dx)
				{
					err += dx;
					y0 += sy;
				}
			}
		}
	}
}

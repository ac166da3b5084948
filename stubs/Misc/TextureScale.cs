// Stand-in for the TextureScale script (pixel-array scaling): real bilinear scaling of a Color array into another.
using UnityEngine;

public static class TextureScale
{
	/// Scales src (srcWidth x srcHeight, rows from the bottom) into dst (dstWidth x dstHeight), bilinear.
	public static void Bilinear(Color[] src, int srcWidth, int srcHeight, Color[] dst, int dstWidth, int dstHeight)
	{
		float stepX = dstWidth > 1 ? (srcWidth - 1) / (float)(dstWidth - 1) : 0f;
		float stepY = dstHeight > 1 ? (srcHeight - 1) / (float)(dstHeight - 1) : 0f;
		for (int y = 0; y < dstHeight; y++)
		{
			float sy = y * stepY;
			int y0 = (int)sy;
			int y1 = y0 + 1 < srcHeight ? y0 + 1 : y0;
			float fy = sy - y0;
			for (int x = 0; x < dstWidth; x++)
			{
				float sx = x * stepX;
				int x0 = (int)sx;
				int x1 = x0 + 1 < srcWidth ? x0 + 1 : x0;
				float fx = sx - x0;
				Color bottom = Color.LerpUnclamped(src[y0 * srcWidth + x0], src[y0 * srcWidth + x1], fx);
				Color top = Color.LerpUnclamped(src[y1 * srcWidth + x0], src[y1 * srcWidth + x1], fx);
				dst[y * dstWidth + x] = Color.LerpUnclamped(bottom, top, fy);
			}
		}
	}
}

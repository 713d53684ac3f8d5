/*
 * Reduces an image to an adaptive palette of at most 256 colours by median cut, for the
 * handler's q=True: the colours, counted at five bits a channel, are split into boxes at the
 * median of their widest channel until there are enough boxes, and each box's average colour
 * becomes a palette entry. Pixels less than half opaque get a transparent entry of their own.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace BetterImageProcessor
{
	internal static class Quantizer
	{
		public static Bitmap Quantize(Bitmap source)
		{
			int width = source.Width, height = source.Height;
			int[] pixels = new int[width * height];
			BitmapData data = source.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			for (int y = 0; y < height; y++)
				Marshal.Copy(IntPtr.Add(data.Scan0, y * data.Stride), pixels, y * width, width);
			source.UnlockBits(data);

			// Count each colour at five bits a channel, with the sums of its full values.
			int[] counts = new int[32768];
			long[,] sums = new long[32768, 3];
			bool transparent = false;
			foreach (int pixel in pixels)
			{
				if (((pixel >> 24) & 0xff) < 128)
				{
					transparent = true;
					continue;
				}
				int key = Key(pixel);
				counts[key]++;
				sums[key, 0] += (pixel >> 16) & 0xff;
				sums[key, 1] += (pixel >> 8) & 0xff;
				sums[key, 2] += pixel & 0xff;
			}
			List<int> colours = new List<int>();
			for (int key = 0; key < counts.Length; key++)
				if (counts[key] > 0)
					colours.Add(key);

			List<List<int>> boxes = new List<List<int>>();
			if (colours.Count > 0)
				boxes.Add(colours);
			int first = transparent ? 1 : 0;
			while (boxes.Count + first < 256 && Split(boxes, counts))
			{
			}

			Bitmap result = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
			ColorPalette palette = result.Palette;
			byte[] index = new byte[32768];
			if (transparent)
				palette.Entries[0] = Color.FromArgb(0, 0, 0, 0);
			for (int i = 0; i < boxes.Count; i++)
			{
				long total = 0, red = 0, green = 0, blue = 0;
				foreach (int key in boxes[i])
				{
					total += counts[key];
					red += sums[key, 0];
					green += sums[key, 1];
					blue += sums[key, 2];
					index[key] = (byte)(i + first);
				}
				palette.Entries[i + first] = Color.FromArgb((int)(red / total), (int)(green / total), (int)(blue / total));
			}
			result.Palette = palette;

			byte[] row = new byte[width];
			data = result.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					int pixel = pixels[y * width + x];
					row[x] = ((pixel >> 24) & 0xff) < 128 ? (byte)0 : index[Key(pixel)];
				}
				Marshal.Copy(row, 0, IntPtr.Add(data.Scan0, y * data.Stride), width);
			}
			result.UnlockBits(data);
			return result;
		}

		private static int Key(int pixel)
		{
			return ((pixel >> 9) & 0x7c00) | ((pixel >> 6) & 0x3e0) | ((pixel >> 3) & 0x1f);
		}

		private static int Channel(int key, int channel)
		{
			return (key >> (10 - 5 * channel)) & 0x1f;
		}

		/// <summary>
		/// Splits the box with the widest channel at the median of that channel, weighted by the
		/// colours' counts; false when no box holds more than one colour.
		/// </summary>
		private static bool Split(List<List<int>> boxes, int[] counts)
		{
			int widest = -1, channel = 0, range = -1;
			for (int i = 0; i < boxes.Count; i++)
			{
				if (boxes[i].Count < 2)
					continue;
				for (int c = 0; c < 3; c++)
				{
					int min = 31, max = 0;
					foreach (int key in boxes[i])
					{
						min = Math.Min(min, Channel(key, c));
						max = Math.Max(max, Channel(key, c));
					}
					if (max - min > range)
					{
						widest = i;
						channel = c;
						range = max - min;
					}
				}
			}
			if (widest < 0)
				return false;

			List<int> box = boxes[widest];
			box.Sort(delegate(int a, int b) { return Channel(a, channel).CompareTo(Channel(b, channel)); });
			long total = 0, half = 0;
			foreach (int key in box)
				total += counts[key];
			int at = 0;
			while (at < box.Count - 1 && (half += counts[box[at]]) * 2 < total)
				at++;
			at = Math.Max(1, Math.Min(at + 1, box.Count - 1));
			boxes[widest] = box.GetRange(0, at);
			boxes.Add(box.GetRange(at, box.Count - at));
			return true;
		}
	}
}

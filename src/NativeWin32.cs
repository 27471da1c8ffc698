using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Ixtezo.Sycle
{
	public static class NativeWin32
	{
		/// <summary>
		/// A cursor showing the bitmap, with its hot spot at (xHotSpot, yHotSpot): a 32-bit .cur
		/// image built in memory.
		/// </summary>
		public static Cursor CreateCursor(Bitmap bitmap, int xHotSpot, int yHotSpot)
		{
			int width = bitmap.Width;
			int height = bitmap.Height;
			int maskStride = ((width + 31) / 32) * 4;
			int imageSize = 40 + width * height * 4 + maskStride * height;

			var stream = new MemoryStream();
			var writer = new BinaryWriter(stream);
			// Header and the one directory entry
			writer.Write((short)0);
			writer.Write((short)2);
			writer.Write((short)1);
			writer.Write((byte)width);
			writer.Write((byte)height);
			writer.Write((byte)0);
			writer.Write((byte)0);
			writer.Write((short)xHotSpot);
			writer.Write((short)yHotSpot);
			writer.Write(imageSize);
			writer.Write(22);
			// BITMAPINFOHEADER: the height counts the colour image and the mask
			writer.Write(40);
			writer.Write(width);
			writer.Write(height * 2);
			writer.Write((short)1);
			writer.Write((short)32);
			writer.Write(0);
			writer.Write(width * height * 4 + maskStride * height);
			writer.Write(0);
			writer.Write(0);
			writer.Write(0);
			writer.Write(0);
			// Colour image, bottom row first, then the AND mask (transparency comes from alpha)
			for (int y = height - 1; y >= 0; y--)
			{
				for (int x = 0; x < width; x++)
				{
					writer.Write(bitmap.GetPixel(x, y).ToArgb());
				}
			}
			byte[] mask = new byte[maskStride];
			for (int y = height - 1; y >= 0; y--)
			{
				for (int x = 0; x < width; x++)
				{
					mask[x / 8] = (byte)(bitmap.GetPixel(x, y).A == 0 ? mask[x / 8] | (0x80 >> (x % 8)) : mask[x / 8] & ~(0x80 >> (x % 8)));
				}
				writer.Write(mask);
			}
			stream.Position = 0;
			return new Cursor(stream);
		}
	}
}

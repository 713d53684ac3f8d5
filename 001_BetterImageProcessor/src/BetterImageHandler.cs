/*
 * The handler that every control points at; a site registers it in its web.config under the
 * path BetterImageProcessor.ashx. '?js=NAME' serves a control's script. '?src=...' serves an
 * image of the site, processed as the query's settings say (the pieces that the controls' Params,
 * ThumbParams and MaxParams write), once Shared has checked the query's hash.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Web;
using System.Web.Caching;

namespace BetterImageProcessor
{
	public class BetterImageHandler : IHttpHandler
	{
		private class CachedImage
		{
			public string ContentType;
			public byte[] Data;
		}

		public bool IsReusable
		{
			get { return true; }
		}

		public void ProcessRequest(HttpContext context)
		{
			HttpRequest request = context.Request;
			HttpResponse response = context.Response;
			if (request.QueryString["js"] != null)
			{
				ServeScript(request.QueryString["js"], response);
				return;
			}

			// The hash covers the query exactly as the control wrote it.
			string query = request.ServerVariables["QUERY_STRING"];
			if (!Shared.IsQueryHashValid(query))
			{
				response.StatusCode = 403;
				return;
			}
			if (IsTrue(request.QueryString["lp"]) && (request.UrlReferrer == null || !String.Equals(request.UrlReferrer.Host, request.Url.Host, StringComparison.OrdinalIgnoreCase)))
			{
				response.StatusCode = 403;
				return;
			}

			string src = request.QueryString["src"];
			if (IsTrue(request.QueryString["e"]))
				src = Shared.Decrypt(src);
			string file = MapFile(context, src);
			if (file == null)
			{
				response.StatusCode = 404;
				return;
			}

			bool cacheOutput = IsTrue(request.QueryString["co"]);
			string cacheKey = "BetterImageProcessor:" + query;
			CachedImage image = cacheOutput ? context.Cache[cacheKey] as CachedImage : null;
			if (image == null)
			{
				image = Process(file, request.QueryString);
				if (cacheOutput)
					context.Cache.Insert(cacheKey, image, new CacheDependency(file));
			}

			string saveName = request.QueryString["sn"];
			if (!String.IsNullOrEmpty(saveName))
				response.AddHeader("Content-Disposition", "inline; filename=\"" + saveName.Replace("\"", "") + "\"");
			response.ContentType = image.ContentType;
			response.BinaryWrite(image.Data);
		}

		private static bool IsTrue(string value)
		{
			return String.Equals(value, "True", StringComparison.OrdinalIgnoreCase);
		}

		private static int ToInt(string value, int absent)
		{
			int result;
			return Int32.TryParse(value, out result) ? result : absent;
		}

		private static float ToFloat(string value, float absent)
		{
			float result;
			return Single.TryParse(value, out result) ? result : absent;
		}

		/// <summary>
		/// Maps the src, a path as ResolveUrl gave it, to the site's file; null where there is none.
		/// </summary>
		private static string MapFile(HttpContext context, string src)
		{
			if (String.IsNullOrEmpty(src))
				return null;
			try
			{
				string file = context.Server.MapPath(src);
				return File.Exists(file) ? file : null;
			}
			catch (Exception)
			{
				// MapPath refuses paths outside the site and whole URLs.
				return null;
			}
		}

		private static void ServeScript(string name, HttpResponse response)
		{
			Stream script = null;
			if (name == "bil" || name == "ses" || name == "sciv")
				script = typeof(BetterImageHandler).Assembly.GetManifestResourceStream("BetterImageProcessor.Scripts." + name + ".js");
			if (script == null)
			{
				response.StatusCode = 404;
				return;
			}
			using (StreamReader reader = new StreamReader(script))
			{
				response.ContentType = "text/javascript";
				response.Write(reader.ReadToEnd());
			}
		}

		/// <summary>
		/// The size of an image shrunk to fit inside maxWidth and maxHeight (0 for no limit),
		/// keeping its proportions; an image that fits already keeps its size.
		/// </summary>
		private static Size FitInside(int width, int height, int maxWidth, int maxHeight)
		{
			double scale = 1;
			if (maxWidth > 0 && width > maxWidth)
				scale = (double)maxWidth / width;
			if (maxHeight > 0 && height * scale > maxHeight)
				scale = (double)maxHeight / height;
			return new Size(Math.Max(1, (int)Math.Round(width * scale)), Math.Max(1, (int)Math.Round(height * scale)));
		}

		private static CachedImage Process(string file, System.Collections.Specialized.NameValueCollection settings)
		{
			using (Image source = Image.FromFile(file))
			{
				ImageCodecInfo codec = null;
				foreach (ImageCodecInfo encoder in ImageCodecInfo.GetImageEncoders())
				{
					if (encoder.FormatID == source.RawFormat.Guid || (codec == null && encoder.FormatID == ImageFormat.Png.Guid))
						codec = encoder;
				}

				Size size = FitInside(source.Width, source.Height, ToInt(settings["w"], 0), ToInt(settings["h"], 0));
				Bitmap bitmap = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
				try
				{
					using (Graphics graphics = Graphics.FromImage(bitmap))
					{
						switch (ToInt(settings["rq"], (int)ResizeQuality.Medium))
						{
							case (int)ResizeQuality.HighSpeed:
								graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
								break;
							case (int)ResizeQuality.HighQuality:
								graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
								graphics.SmoothingMode = SmoothingMode.HighQuality;
								graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
								break;
							default:
								graphics.InterpolationMode = InterpolationMode.Bilinear;
								break;
						}
						graphics.DrawImage(source, new Rectangle(Point.Empty, size), 0, 0, source.Width, source.Height, GraphicsUnit.Pixel);
						float[][] matrix = ColourMatrix(settings);
						if (matrix != null)
							ApplyColourMatrix(bitmap, matrix);

						string copyright = settings["ct"];
						if (!String.IsNullOrEmpty(copyright))
						{
							int fontSize = ToInt(settings["cts"], 0);
							if (fontSize <= 0)
								fontSize = Math.Max(8, size.Height / 20);
							using (Font font = new Font(FontFamily.GenericSansSerif, fontSize, GraphicsUnit.Pixel))
							using (Brush shadow = new SolidBrush(Color.FromArgb(160, Color.Black)))
							using (Brush text = new SolidBrush(Color.FromArgb(200, Color.White)))
							{
								float top = size.Height - font.GetHeight(graphics) - 2;
								graphics.DrawString(copyright, font, shadow, 3, top + 1);
								graphics.DrawString(copyright, font, text, 2, top);
							}
						}
					}

					if (IsTrue(settings["q"]))
					{
						Bitmap quantized = Quantizer.Quantize(bitmap);
						bitmap.Dispose();
						bitmap = quantized;
					}

					using (MemoryStream output = new MemoryStream())
					{
						EncoderParameters parameters = null;
						if (codec.FormatID == ImageFormat.Jpeg.Guid)
						{
							parameters = new EncoderParameters(1);
							parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)ToInt(settings["oq"], 75));
						}
						bitmap.Save(output, codec, parameters);
						CachedImage image = new CachedImage();
						image.ContentType = codec.MimeType;
						image.Data = output.ToArray();
						return image;
					}
				}
				finally
				{
					bitmap.Dispose();
				}
			}
		}

		/// <summary>
		/// The colour matrix for g (grayscale), s (sepia), n (negative), c (contrast, 1 unchanged)
		/// and b (brightness, 0 unchanged), applied in that order; null where none is set.
		/// </summary>
		private static float[][] ColourMatrix(System.Collections.Specialized.NameValueCollection settings)
		{
			float[][] matrix = null;
			if (IsTrue(settings["g"]))
				matrix = Then(matrix, Mix(new float[] { 0.299f, 0.587f, 0.114f }, new float[] { 0.299f, 0.587f, 0.114f }, new float[] { 0.299f, 0.587f, 0.114f }));
			if (IsTrue(settings["s"]))
				matrix = Then(matrix, Mix(new float[] { 0.393f, 0.769f, 0.189f }, new float[] { 0.349f, 0.686f, 0.168f }, new float[] { 0.272f, 0.534f, 0.131f }));
			if (IsTrue(settings["n"]))
				matrix = Then(matrix, Scale(-1, 1));
			float contrast = ToFloat(settings["c"], 1);
			if (contrast != 1)
				matrix = Then(matrix, Scale(contrast, 0.5f * (1 - contrast)));
			float brightness = ToFloat(settings["b"], 0);
			if (brightness != 0)
				matrix = Then(matrix, Scale(1, brightness));
			return matrix;
		}

		/// <summary>
		/// Applies a colour matrix to red, green and blue of every pixel, clamping each result to
		/// 0..255; libgdiplus's ImageAttributes lets results below 0 wrap around.
		/// </summary>
		private static void ApplyColourMatrix(Bitmap bitmap, float[][] matrix)
		{
			Rectangle all = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
			BitmapData data = bitmap.LockBits(all, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			int[] row = new int[bitmap.Width];
			float[] colour = new float[3];
			for (int y = 0; y < bitmap.Height; y++)
			{
				IntPtr line = IntPtr.Add(data.Scan0, y * data.Stride);
				Marshal.Copy(line, row, 0, row.Length);
				for (int x = 0; x < row.Length; x++)
				{
					colour[0] = (row[x] >> 16) & 0xff;
					colour[1] = (row[x] >> 8) & 0xff;
					colour[2] = row[x] & 0xff;
					int result = row[x] & unchecked((int)0xff000000);
					for (int channel = 0; channel < 3; channel++)
					{
						float value = colour[0] * matrix[0][channel] + colour[1] * matrix[1][channel] + colour[2] * matrix[2][channel] + 255 * matrix[4][channel];
						result |= (int)Math.Max(0, Math.Min(255, Math.Round(value))) << (16 - 8 * channel);
					}
					row[x] = result;
				}
				Marshal.Copy(row, 0, line, row.Length);
			}
			bitmap.UnlockBits(data);
		}

		/// <summary>
		/// Scales red, green and blue by factor and adds offset to each.
		/// </summary>
		private static float[][] Scale(float factor, float offset)
		{
			float[][] matrix = new float[5][];
			for (int i = 0; i < 5; i++)
				matrix[i] = new float[5];
			for (int i = 0; i < 3; i++)
			{
				matrix[i][i] = factor;
				matrix[4][i] = offset;
			}
			matrix[3][3] = 1;
			matrix[4][4] = 1;
			return matrix;
		}

		/// <summary>
		/// Makes each new channel the mix of the old red, green and blue that its weights give.
		/// </summary>
		private static float[][] Mix(float[] red, float[] green, float[] blue)
		{
			float[][] matrix = Scale(1, 0);
			float[][] weights = { red, green, blue };
			for (int target = 0; target < 3; target++)
				for (int from = 0; from < 3; from++)
					matrix[from][target] = weights[target][from];
			return matrix;
		}

		private static float[][] Then(float[][] matrix, float[][] next)
		{
			return matrix == null ? next : Multiply(matrix, next);
		}

		private static float[][] Multiply(float[][] a, float[][] b)
		{
			float[][] result = new float[5][];
			for (int i = 0; i < 5; i++)
			{
				result[i] = new float[5];
				for (int j = 0; j < 5; j++)
					for (int k = 0; k < 5; k++)
						result[i][j] += a[i][k] * b[k][j];
			}
			return result;
		}
	}
}

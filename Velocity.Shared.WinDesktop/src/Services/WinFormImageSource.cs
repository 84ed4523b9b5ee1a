/*
 * Loads images from ids of the form "kind:rest" and returns them scaled to a DPI-adjusted square
 * size. The kind selects the source: docset and type icons from files in the local folder, other
 * icons embedded in the shared assembly, app resources through the ResourceManager, and local
 * files by path; an unknown kind or missing image gives null. High DPI selects @2x files, and type
 * icons are first centered on a 16 or 32 pixel canvas. ScaleResize then fits every result inside
 * the requested square, keeping its aspect ratio.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Resources;
using Velocity.Shared.Services;
using Velocity.Shared.ViewModels;

namespace Velocity.Shared.WinDesktop.Services
{
	public class WinFormImageSource : IWinFormImageSource
	{
		private static readonly char[] Divider = {':'};

		private readonly Velocity.Shared.Services.IFolderService _folderService;
		private readonly ResourceManager _resourceManager;
		private readonly IDpiScaleService _dpiScaleService;

		public WinFormImageSource(Velocity.Shared.Services.IFolderService folderService, ResourceManager resourceManager)
		{
			_folderService = folderService;
			_resourceManager = resourceManager;
			_dpiScaleService = new DpiScaleService();
		}

		public Image GetImage(string imageId, int size)
		{
			if(string.IsNullOrEmpty(imageId))
				return null;

			// A limit of 2 keeps later colons in the second part, e.g. "Local:C:\icons\a.png"
			// gives "Local" and "C:\icons\a.png".
			string[] parts = imageId.Split(Divider, 2);
			if(parts.Length != 2)
				return null;

			int actualSize = _dpiScaleService.ScalePixel(size);
			// hiDpi is true whenever scaling enlarged the requested size.
			bool hiDpi = actualSize > size;

			Image image = null;
			switch(parts[0])
			{
				case "DashDocsetIcon":
					image = GetDashImage(parts[1], actualSize);
					break;
				case "DashTypeIcon":
					image = GetDashTypeIcon(parts[1], hiDpi);
					break;
				case "DashOtherIcon":
					image = GetDashOtherIcon(parts[1], hiDpi);
					break;
				case "AppResource":
					image = GetResourceImage(parts[1], actualSize);
					break;
				case "Local":
					image = GetLocalImage(parts[1], actualSize);
					break;
			}

			if(image == null)
				return null;

			// Returns the same image when it already has the target size, so nothing is disposed
			// then.
			var resized = ScaleResize(image, actualSize, actualSize);
			// A resized copy replaces the loaded image; resource images belong to the resource manager and stay.
			if(resized != image && parts[0] != "AppResource")
				image.Dispose();
			return resized;
		}

		public Image GetImage(byte[] image)
		{
			// The stream stays open because the image reads from it for its lifetime.
			return Image.FromStream(new MemoryStream(image));
		}

		private Image GetDashImage(string id, int size)
		{
			var internalPath = Path.Combine(_folderService.GetFolder(FolderId.Local).Path, @"DashDocsetIcons");

			string filename = id + (size > 16 ? "@2x.png" : ".png");
			string path = Path.Combine(internalPath, filename);

			if(File.Exists(path))
				return Image.FromFile(path);

			return null;
		}

		private Image GetDashTypeIcon(string id, bool hiDpi)
		{
			int size = hiDpi ? 32 : 16;

			var internalPath = Path.Combine(_folderService.GetFolder(FolderId.Local).Path, @"DashTypeIcons");
			string path = Path.Combine(internalPath, id + (hiDpi ? "@2x.png" : ".png"));

			var icon = File.Exists(path)
			            ? Image.FromFile(path)
			            : (id == "Unknown" ? null : GetDashTypeIcon("Unknown", hiDpi));

			var resized = CenterResize(icon, size, size);
			if(resized != icon)
				icon.Dispose();
			return resized;
		}

		private Image GetDashOtherIcon(string id, bool hiDpi)
		{
			string resourceName = string.Format("Velocity.Shared.Resources.DashOtherIcons.{0}{1}.png", id, hiDpi ? "@2x" : "");

			using(var stream = typeof(Velocity.Shared.Services.IDocsetProvider).Assembly.GetManifestResourceStream(resourceName))
			{
				if(stream != null)
				{
					// The image reads from its stream as long as it lives, so it gets a copy that stays open.
					var copy = new MemoryStream();
					stream.CopyTo(copy);
					return Image.FromStream(copy);
				}

				return null;
			}
		}

		/// <summary>
		/// Resizes an image to a background while keeping it centered both horizontally and vertically
		/// </summary>
		public Image CenterResize(Image icon, int width, int height)
		{
			if(icon == null)
				return null;

			if(icon.Width == width && icon.Height == height)
				return icon;

			var destination = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			using(var g = Graphics.FromImage(destination))
			{
				// Integer halving: a 14x14 icon on a 16x16 canvas lands at 1,1; larger icons get
				// negative offsets and are cropped.
				g.DrawImage(icon, (width - icon.Width) / 2, (height - icon.Height) / 2, icon.Width, icon.Height);
			}

			return destination;
		}

		Image IWinFormImageSource.ScaleResize(Image image, int width, int height)
		{
			return ScaleResize(image, width, height);
		}

		/// <summary>
		///	Scales an image to fit within the width/height
		/// </summary>
		public static Image ScaleResize(Image image, int width, int height)
		{
			if(image.Width == width && image.Height == height)
				return image;

			// E.g. 64x32 into 16x16: ratios 0.25 and 0.5, minimum 0.25, result 16x8, so one side
			// can fall short of the box.
			double ratioX = (double)width / image.Width;
			double ratioY = (double)height / image.Height;
			double ratio = Math.Min(ratioX, ratioY);

			var newWidth = (int)(image.Width * ratio);
			var newHeight = (int)(image.Height * ratio);

			var newImage = new Bitmap(newWidth, newHeight);
			Graphics thumbGraph = Graphics.FromImage(newImage);
			thumbGraph.CompositingQuality = CompositingQuality.HighQuality;
			thumbGraph.SmoothingMode = SmoothingMode.HighQuality;
			thumbGraph.DrawImage(image, 0, 0, newWidth, newHeight);
			thumbGraph.Dispose();

			return newImage;
		}

		private Image GetResourceImage(string name, int size)
		{
			return WinDesktopPlatform.GetResourceImage(_resourceManager, name, size);
		}

		private Image GetLocalImage(string path, int size)
		{
			string backupPath = null;
			if(size > 16)
			{
				backupPath = path;
				path = path.Replace(".png", "@2x.png");
			}

			if(!File.Exists(path))
			{
				if(backupPath == null || !File.Exists(backupPath))
					return GetDashTypeIcon("Unknown", size > 16);

				path = backupPath;
			}

			// Reading the bytes first means the image holds no handle on the file.
			return Image.FromStream(new MemoryStream(File.ReadAllBytes(path)));
		}
	}
}

/*
 * Fills a DevExpress image combo box from a collection of docset groups, with one item per group.
 * Each item is captioned with the first docset's name plus a count of the rest, uses the first
 * docset's lower-cased keyword as its value and shows that docset's icon. Icons are loaded once
 * per id into an image collection that this adapter owns.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using Velocity.Shared.Framework;
using Velocity.Shared.Models;
using Velocity.Shared.WinDesktop.Services;

namespace Velocity.ViewSupport
{
	public class ContextDocsetAdapter : TransformCollectionChangedAdapterBase<IEnumerable<Docset>, ImageComboBoxItem>
	{
		private readonly IWinFormImageSource _imageSource;
		private readonly IDpiScaleService _scaleService;
		private readonly RepositoryItemImageComboBox _cbe;
		private readonly ImageCollection _images;
		private readonly Dictionary<string, int> _loadedImages;

		public ContextDocsetAdapter(IWinFormImageSource imageSource, IDpiScaleService scaleService, RepositoryItemImageComboBox cbe)
		{
			_imageSource = imageSource;
			_scaleService = scaleService;
			_images = new ImageCollection { ImageSize = new Size(scaleService.ScalePixel(16), scaleService.ScalePixel(16)) };
			_loadedImages = new Dictionary<string, int>();
			_cbe = cbe;
			_cbe.SmallImages = _images;
		}

		protected override void BeginUpdate()
		{
			_cbe.BeginUpdate();
		}

		protected override void Insert(int index, ImageComboBoxItem item)
		{
			_cbe.Items.Insert(index, item);
		}

		protected override void Remove(int index, ImageComboBoxItem item)
		{
			_cbe.Items.RemoveAt(index);
		}

		protected override void Set(int index, ImageComboBoxItem item)
		{
			_cbe.Items[index] = item;
		}

		protected override void Clear()
		{
			_cbe.Items.Clear();
		}

		protected override void EndUpdate()
		{
			_cbe.EndUpdate();
		}

		protected override ImageComboBoxItem Create(IEnumerable<Docset> source)
		{
			var sources = source.ToList();
			// With three docsets the caption reads "Name and 2 others", with two it reads "Name
			// and 1 other", and with one it is just the name.
			var caption = sources[0].Name
				+ (sources.Count == 2 ? string.Format(" and {0} other", sources.Count - 1) : "")
				+ (sources.Count > 2 ? string.Format(" and {0} others", sources.Count - 1) : "");
			var index = GetImageIndex(sources[0].IconId);

			return new ImageComboBoxItem(caption, sources[0].Keyword.ToLowerInvariant(), index);
		}

		private int GetImageIndex(string imageId)
		{
			// A null id gets -2 without touching the cache; a failed load also gives -2 but is
			// cached so it is not retried.
			if (imageId == null)
				return -2;

			int index;
			if (_loadedImages.TryGetValue(imageId, out index))
				return index;

			var image = _imageSource.GetImage(imageId, 16);
			if (image == null)
			{
				index = -2;
			}
			else
			{
				// Unlike the tree adapter, the image is added as returned, without the centering
				// resize.
				_images.AddImage(image);
				index = _images.Images.Count - 1;
			}

			_loadedImages.Add(imageId, index);

			return index;
		}
	}
}

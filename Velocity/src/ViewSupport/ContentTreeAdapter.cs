/*
 * Mirrors a hierarchy of tree-node view models into an unbound DevExpress TreeList. The public
 * constructor builds the root adapter, which owns the image collection and the image-id cache and
 * hooks the expand and collapse events. For each node with children, Create builds a private child
 * adapter that shares that state and connects it to the node's child collection, so nested
 * collections are mirrored level by level. Create appends each node at the end of its parent, and
 * Insert and Set then move it to its proper index.
 */
using System.Collections.Generic;
using System.Drawing;
using DevExpress.Utils;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Velocity.Shared.Framework;
using Velocity.Shared.ViewModels;
using Velocity.Shared.WinDesktop.Services;

namespace Velocity.ViewSupport
{
	public class ContentTreeAdapter : TransformCollectionChangedAdapterBase<ITreeNodeViewModel, TreeListNode>
	{
		private readonly TreeList _treeList;
		private readonly TreeListNode _parentNode;
		private readonly IWinFormImageSource _imageSource;
		private readonly IDpiScaleService _scaleService;
		private readonly ImageCollection _images;
		private readonly Dictionary<string, int> _loadedImages;

		public ContentTreeAdapter(IWinFormImageSource imageSource, IDpiScaleService scaleService, TreeList treeList)
		{
			_imageSource = imageSource;
			_scaleService = scaleService;
			// Image slots are 20 by 16 pixels before DPI scaling, wider than the 16-pixel icons
			// fetched in GetImageIndex, which centers each icon in its slot.
			_images = new ImageCollection { ImageSize = new Size(scaleService.ScalePixel(20), scaleService.ScalePixel(16)) };
			_loadedImages = new Dictionary<string, int>();
			_treeList = treeList;
			_treeList.SelectImageList = _images;
			// Only this root constructor subscribes to the tree events, so each expand or collapse
			// is handled once, however many child adapters exist.
			_treeList.BeforeExpand += TreeListBeforeExpand;
			_treeList.BeforeCollapse += TreeListBeforeCollapse;

			_parentNode = null;
		}

		/// <summary>
		/// Adapter for the children of one parent node; it reuses the root's image collection and
		/// cache, so an image id is loaded once for the whole tree.
		/// </summary>
		private ContentTreeAdapter(ContentTreeAdapter root, TreeListNode parentNode)
		{
			_imageSource = root._imageSource;
			_scaleService = root._scaleService;
			_images = root._images;
			_loadedImages = root._loadedImages;
			_treeList = root._treeList;
			_parentNode = parentNode;
		}

		protected override void BeginUpdate()
		{
			_treeList.BeginUnboundLoad();
		}

		/// <summary>
		/// A child adapter works on its parent node's children, while the root works on the tree's
		/// top-level nodes.
		/// </summary>
		private TreeListNodes TreeListNodes => _parentNode?.Nodes ?? _treeList.Nodes;

		protected override void Insert(int index, TreeListNode item)
		{
			// The node already exists in the tree because Create appended it, so inserting only
			// moves it; if it already sits at index, nothing is done.
			if (_treeList.GetNodeIndex(item) == index)
			{
				return;
			}

			_treeList.SetNodeIndex(item, index);
		}

		protected override void Remove(int index, TreeListNode item)
		{
			TreeListNodes.RemoveAt(index);
		}

		protected override void Set(int index, TreeListNode item)
		{
			// The node at index is replaced: a new node, which Create has appended, takes its place.
			if (TreeListNodes[index] != item)
				TreeListNodes.RemoveAt(index);
			_treeList.SetNodeIndex(item, index);
		}

		protected override void Clear()
		{
			TreeListNodes.Clear();
		}

		protected override void EndUpdate()
		{
			_treeList.EndUnboundLoad();
		}

		protected override TreeListNode Create(ITreeNodeViewModel source)
		{
			TreeListNode row = _treeList.AppendNode(new object[] { source.Caption }, _parentNode, source);
			// Each node starts with image index -2 and keeps it when the view model has no image
			// id.
			row.ImageIndex = -2;
			row.SelectImageIndex = -2;
			if (source.ImageId != null)
			{
				row.ImageIndex = GetImageIndex(source.ImageId);
				row.SelectImageIndex = row.ImageIndex;
			}
			row.HasChildren = source.HasChildren;

			if (source.HasChildren)
			{
				// The view model is passed to AppendNode as the node's Tag, which the expand and
				// collapse handlers read back.
				var childAdapter = new ContentTreeAdapter(this, row);
				childAdapter.Connect(source.ChildNodes);
			}

			return row;
		}

		private int GetImageIndex(string imageId)
		{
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
				image = _imageSource.CenterResize(image, _images.ImageSize.Width, _images.ImageSize.Height);
				_images.AddImage(image);
				index = _images.Images.Count - 1;
			}

			// A failed load is cached too, so GetImage is not called again for that id.
			_loadedImages.Add(imageId, index);

			return index;
		}

		private static void TreeListBeforeExpand(object sender, BeforeExpandEventArgs e)
		{
			((ITreeNodeViewModel)e.Node.Tag).Expand();
		}

		private static void TreeListBeforeCollapse(object sender, NodeEventArgs e)
		{
			var vm = (ITreeNodeViewModel)e.Node.Tag;
			vm.Collapse();
			// Refreshes the expand button from the view model, whose HasChildren may have changed
			// while collapsing.
			e.Node.HasChildren = vm.HasChildren;
		}

		public TreeListNode GetTreeNodeForVm(ITreeNodeViewModel vm)
		{
			return TryGet(vm);
		}
	}
}

/*
 * Shows user-contributed docsets in a DevExpress grid, with an icon, a title control with a
 * clickable byline, and an action column whose editor and caption follow each row's status. The
 * constructor sets up styling, key handling and grid events, then Setup initializes the view model
 * asynchronously, binds its Docsets list and subscribes to each docset's PropertyChanged on the UI
 * context. Status changes relayout the grid, and Progress changes repaint the action cells. The
 * action button, or Space, installs or removes the focused docset through the view model, and the
 * search box drives the grid's find filter.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.CustomEditor;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Velocity.Shared.Services;
using Velocity.Shared.ViewModels;
using Velocity.Shared.WinDesktop.DevExpressUi;
using Velocity.Shared.WinDesktop.Services;

namespace Velocity.Views
{
	public partial class AddUserContribDocsetsView : BackstageUserControl
	{
		readonly CompositeDisposable _subs = new CompositeDisposable ();
		readonly AddDocsetsViewModelBase _vm;
		readonly IWinFormImageSource _imageSource;
		readonly IDpiScaleService _scaleService;
		readonly IExternalWebsiteLauncher _websiteLauncher;
		/// <summary>
		/// Set only at the end of Setup, so Dispose releases _subs only once every subscription has
		/// been added.
		/// </summary>
		bool _initialized;

		public AddUserContribDocsetsView (
			AddUserContribDocsetsViewModel vm,
			IWinFormImageSource imageSource,
			IExternalWebsiteLauncher websiteLauncher
		)
		{
			_vm = vm;
			_imageSource = imageSource;
			_scaleService = new DpiScaleService ();
			_websiteLauncher = websiteLauncher;

			InitializeComponent ();

			_gridView.CustomRowCellEdit += GridViewCustomRowCellEdit;
			_riDownloadProgress.CustomDisplayText += RiDownloadProgressCustomDisplayText;
			// The event arguments are dropped; ActionButtonButtonClick works on the grid's focused
			// row.
			_riActionButton.ButtonClick += (s, e) => ActionButtonButtonClick ();

			var searchButtonImage = DevExpress.Utils.Drawing.ImageColorizer.GetColoredImage (
				imageSource.GetImage ("AppResource:find", 16),
				_searchEdit.ForeColor
			);
			_searchEdit.Properties.Buttons [0].Image = searchButtonImage;

			var cellFont = _colTitle.AppearanceCell.Font;
			// One point larger and bold than the cell font, e.g. 9pt becomes 10pt bold; shared by
			// the title editor, the column and the byline control.
			var boldTitleFont = new Font (cellFont.FontFamily, cellFont.SizeInPoints + 1, FontStyle.Bold);

			_riTitle.Appearance.Font = boldTitleFont;
			_riTitle.Appearance.TextOptions.VAlignment = VertAlignment.Center;
			_colTitle.AppearanceCell.Font = boldTitleFont;

			_colIcon.Width = _scaleService.ScalePixel (46);

			// Links clicked in the byline open in the external browser; null or empty URLs are
			// ignored.
			_riTitle.Control = new TitleWithBylineControl (url => {
				if (!String.IsNullOrEmpty (url))
					_websiteLauncher.OpenPage (url);
			}, boldTitleFont);

			// Space runs the action only when a cell value is focused, and Left and Right move
			// between rows rather than columns; any other key keeps Handled false so the grid
			// processes it.
			_gridControl.ProcessGridKey += (s, e) => {
				e.Handled = false;
				if (e.KeyCode == Keys.Space) {
					if (_gridView.FocusedValue != null)
						ActionButtonButtonClick ();
					e.Handled = true;
				} else if (e.KeyCode == Keys.Left) {
					_gridView.MovePrev ();
					e.Handled = true;
				} else if (e.KeyCode == Keys.Right) {
					_gridView.MoveNext ();
					e.Handled = true;
				}
			};

			// Columns[2] is _colAction by the designer's column order; each row's caption comes
			// from GridViewGetButtonCaption.
			ButtonEditCustomCaptionHelper.Register (
				_gridView.Columns [2],
				GridViewGetButtonCaption
			);

			// With a null view model Setup never runs, so the grid stays unbound and _initialized
			// stays false.
			if (vm != null)
				Setup (vm);
		}

		protected override void ScaleControl (SizeF factor, BoundsSpecified specified)
		{
			base.ScaleControl (factor, specified);

			_colIcon.Width = _scaleService.ScalePixel (46);
			// Only the action column follows the factor, e.g. 110 at factor 1.5 becomes 165; the
			// icon width is recomputed from the DPI service instead.
			_colAction.Width = (int)Math.Round (_colAction.Width * factor.Width);
		}

		protected override void OnGotFocus (EventArgs e)
		{
			_searchEdit.Select ();
		}

		async void Setup (AddDocsetsViewModelBase vm)
		{
			vm.Initialize ();
			// The control can be disposed during the await, and binding after that would touch
			// disposed controls.
			await vm.Initialized;
			if (IsDisposed)
				return;

			_gridControl.DataSource = vm.Docsets;

			// Covers only docsets present at bind time; ObserveOn moves events raised on other
			// threads onto the context current after the await.
			foreach (var docsetVm in vm.Docsets)
				_subs.Add (Observable.FromEvent<PropertyChangedEventHandler, PropertyChangedEventArgs> (
					h => (s, e) => h (e),
					h => docsetVm.PropertyChanged += h,
					h => docsetVm.PropertyChanged -= h
				).ObserveOn (SynchronizationContext.Current)
				.Subscribe (DocsetVmPropertyChanged));

			_initialized = true;
		}

		void DocsetVmPropertyChanged (PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof (DocsetViewModelForAdd.Status)) {
				// A status change can swap the action cell between button and progress bar, so the
				// whole layout is recomputed.
				_gridView.LayoutChanged ();
				return;
			}

			if (e.PropertyName != nameof (DocsetViewModelForAdd.Progress) &&
			    e.PropertyName != nameof (DocsetViewModelForAdd.Status)
			) {
				return;
			}

			// The changed row isn't identified, so every visible row's action cell is repainted;
			// the loop ends when GetVisibleRowHandle returns int.MinValue past the last visible
			// row.
			var visibleArrayIndex = 0;
			var rowIndex = _gridView.GetVisibleRowHandle (visibleArrayIndex);
			while (rowIndex != int.MinValue) {
				_gridView.RefreshRowCell (rowIndex, _colAction);
				visibleArrayIndex = _gridView.GetNextVisibleRow (visibleArrayIndex);
				rowIndex = _gridView.GetVisibleRowHandle (visibleArrayIndex);
			}
		}

		void GridViewCustomRowCellEdit (object sender, CustomRowCellEditEventArgs e)
		{
			if (e.Column != _colAction)
				return;
			if (((DocsetViewModelForAdd)_gridView.GetRow (e.RowHandle)).Status == DocsetStatus.Installing) {
				e.RepositoryItem = _riDownloadProgress;
			}
		}

		void GridViewGetButtonCaption (
			ButtonEditCustomCaptionHelper buttonEditCustomCaptionHelper,
			GetButtonCaptionEventArgs args
		)
		{
			// Installing and Update show an empty caption; any status not listed throws.
			switch (((DocsetViewModelForAdd)_gridView.GetRow (args.RowHandle)).Status) {
			case DocsetStatus.Download:
				args.ButtonText = "Download";
				break;
			case DocsetStatus.Installing:
			case DocsetStatus.Update:
				args.ButtonText = "";
				break;
			case DocsetStatus.Ready:
				args.ButtonText = "Remove";
				break;
			default:
				throw new ArgumentOutOfRangeException ();
			}
		}

		void GridViewCustomUnboundColumnData (object sender, CustomColumnDataEventArgs e)
		{
			var row = (DocsetViewModelForAdd)e.Row;
			if (e.Column == _colIcon) {
				var size = _scaleService.ScalePixel (16);
				var rawIconData = row.Icon;
				// At 150% scaling the size is 24, so Icon2x is preferred, falling back to Icon.
				if (size > 16)
					rawIconData = row.Icon2x ?? row.Icon;
				e.Value =
					rawIconData != null
						? _imageSource.ScaleResize (_imageSource.GetImage (rawIconData), size, size)
						: _imageSource.GetImage ("DashOtherIcon:docset", 16);
			} else if (e.Column == _colAction)
				e.Value = row.Progress;
		}

		void SearchEditEditValueChanged (object sender, EventArgs e)
		{
			_gridView.ApplyFindFilter ((string)_searchEdit.EditValue);
		}

		void SearchEditKeyDown (object sender, KeyEventArgs e)
		{
			// Clearing the text raises EditValueChanged, which removes the find filter.
			if (e.KeyCode == Keys.Escape)
				_searchEdit.EditValue = "";
		}

		void RiDownloadProgressCustomDisplayText (object sender, CustomDisplayTextEventArgs e)
		{
			// Prefixes fifteen spaces to the progress bar's displayed title.
			e.DisplayText = "               " + e.DisplayText;
		}

		void ActionButtonButtonClick ()
		{
			var vm = _gridView.GetFocusedRow () as DocsetViewModelForAdd;
			if (vm == null)
				return;

			// Download installs and Ready removes; Installing and Update do nothing; any other
			// status throws.
			switch (vm.Status) {
			case DocsetStatus.Download:
				_vm.Install (vm);
				break;
			case DocsetStatus.Ready:
				_vm.Remove (vm);
				break;
			case DocsetStatus.Installing:
			case DocsetStatus.Update:
				break;
			default:
				throw new ArgumentOutOfRangeException ();
			}
		}

		protected override void Dispose (bool disposing)
		{
			if (_initialized && disposing)
				_subs.Dispose ();
			if (disposing && (components != null))
				components.Dispose ();
			base.Dispose (disposing);
		}

		void LabelDashCreditHyperlinkClick (object sender, HyperlinkClickEventArgs e)
		{
			_websiteLauncher.OpenPage (e.Link);
		}

		void GridControlKeyDown (object sender, KeyEventArgs e)
		{
			if (e.KeyData == Keys.Space) {
				ActionButtonButtonClick ();
				// Stops the space from reaching the grid as a keystroke; with no focused row the
				// action simply returns.
				e.SuppressKeyPress = true;
			}
		}
	}
}

using System;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace Velocity.Shared.WinDesktop.DevExpressUi
{
    public class GetButtonCaptionEventArgs : EventArgs
    {
        public int RowHandle { get; set; }

        public string ButtonText { get; set; }
    }

    /// <summary>
    /// Gives the button editor of a grid column a caption per row, asked from a callback each time
    /// the grid is about to draw or click the row's cell.
    /// </summary>
    public class ButtonEditCustomCaptionHelper
    {
        private readonly GridColumn _column;
        private readonly Action<ButtonEditCustomCaptionHelper, GetButtonCaptionEventArgs> _getCaption;

        private ButtonEditCustomCaptionHelper(GridColumn column, Action<ButtonEditCustomCaptionHelper, GetButtonCaptionEventArgs> getCaption)
        {
            _column = column;
            _getCaption = getCaption;
            column.View.CustomRowCellEdit += ViewCustomRowCellEdit;
        }

        public static ButtonEditCustomCaptionHelper Register(GridColumn column, Action<ButtonEditCustomCaptionHelper, GetButtonCaptionEventArgs> getCaption)
        {
            return new ButtonEditCustomCaptionHelper(column, getCaption);
        }

        private void ViewCustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            var buttonEdit = e.RepositoryItem as RepositoryItemButtonEdit;
            if (e.Column != _column || buttonEdit == null || e.RowHandle < 0)
                return;

            var args = new GetButtonCaptionEventArgs { RowHandle = e.RowHandle };
            _getCaption(this, args);
            buttonEdit.Buttons[0].Caption = args.ButtonText;
        }
    }
}

/*
 * Button editor tied to its own repository item type. The type is registered when the class is
 * first used, so the editor name and the typed Properties both resolve to
 * RepositoryItemExtendedButtonEdit.
 */
using System.ComponentModel;
using DevExpress.XtraEditors.Repository;

namespace Velocity.Shared.WinDesktop.DevExpressUi
{
    [DesignerCategory("")]
    public class ExtendedButtonEdit : DevExpress.XtraEditors.ButtonEdit
    {
        static ExtendedButtonEdit()
        {
            RepositoryItemExtendedButtonEdit.Register();
        }

        public override string EditorTypeName
        {
            get { return RepositoryItemExtendedButtonEdit.ExtendedButtonEditName; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemExtendedButtonEdit Properties
        {
            // Yields null if the base settings object is not a RepositoryItemExtendedButtonEdit.
            get { return base.Properties as RepositoryItemExtendedButtonEdit; }
        }
    }
}

using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;

namespace Velocity.Shared.WinDesktop.DevExpressUi
{
    /// <summary>
    /// The repository item of ExtendedButtonEdit, registered under the editor name "MyButtonEdit".
    /// </summary>
    public class RepositoryItemExtendedButtonEdit : RepositoryItemButtonEdit
    {
        public const string ExtendedButtonEditName = "MyButtonEdit";

        static RepositoryItemExtendedButtonEdit()
        {
            Register();
        }

        public override string EditorTypeName
        {
            get { return ExtendedButtonEditName; }
        }

        public static void Register()
        {
            EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(ExtendedButtonEditName,
                typeof(ExtendedButtonEdit), typeof(RepositoryItemExtendedButtonEdit)));
        }
    }
}

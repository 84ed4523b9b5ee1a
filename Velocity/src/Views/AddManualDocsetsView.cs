using Velocity.Shared.ViewModels;

namespace Velocity.Views
{
	/// <summary>
	/// Same import page as the XCode source, for the manual-import view model.
	/// </summary>
	public class AddManualDocsetsView : AddXCodeDocsetsView
	{
		public AddManualDocsetsView(AddManualDocsetsViewModel vm)
			: base(vm.Import, vm.InstallingDocsets)
		{
			Name = "AddManualDocsetsView";
		}
	}
}

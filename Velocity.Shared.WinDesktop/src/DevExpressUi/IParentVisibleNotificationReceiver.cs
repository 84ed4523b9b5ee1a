namespace Velocity.Shared.WinDesktop.DevExpressUi
{
	/// <summary>
	/// A control told by an enclosing backstage view control before the view is shown or hidden.
	/// </summary>
	public interface IParentVisibleNotificationReceiver
	{
		void OnVisibleCoreChange(bool visible);
	}
}

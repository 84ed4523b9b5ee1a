/*
 * Two backstage-view subclasses that, whenever their visibility is set, walk their whole child
 * tree depth first and pass the new value to each child implementing
 * IParentVisibleNotificationReceiver. The walk runs only once a handle exists, and goes through
 * Invoke, which waits for it to finish, so children are told before the base class applies the
 * change.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;

namespace Velocity.Shared.WinDesktop.DevExpressUi
{
	public class ExtendedBackstageViewClientControl : BackstageViewClientControl
	{
		protected override void SetVisibleCore(bool value)
		{
			if(IsHandleCreated)
				Invoke(new Action(() => NotifyChildControls(Controls, value)));

			base.SetVisibleCore(value);
		}

		private void NotifyChildControls(Control.ControlCollection controls, bool value)
		{
			foreach(Control child in controls)
			{
				(child as IParentVisibleNotificationReceiver)?.OnVisibleCoreChange(value);

				// Recursing into every child reaches receivers nested inside plain containers as
				// well.
				NotifyChildControls(child.Controls, value);
			}
		}
	}

	public class ExtendedBackstageViewControl : BackstageViewControl
	{
		protected override void SetVisibleCore(bool value)
		{
			if(IsHandleCreated)
				Invoke(new Action(() => NotifyChildControls(Controls, value)));

			base.SetVisibleCore(value);
		}

		private void NotifyChildControls(Control.ControlCollection controls, bool value)
		{
			foreach(Control child in controls)
			{
				(child as IParentVisibleNotificationReceiver)?.OnVisibleCoreChange(value);

				NotifyChildControls(child.Controls, value);
			}
		}
	}
}

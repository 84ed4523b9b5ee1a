/*
 * Creates WinForms views for view models through Autofac: the form or user control is resolved
 * keyed by the view-model type, with the initialized view model passed as a typed parameter.
 * Modeless forms are kept one per view-model type until closed, and a repeat request brings the
 * open form to front without calling the factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autofac;
using Velocity.Shared.ViewModels;

namespace Velocity.Shared.WinDesktop.Services
{
	public class ViewManager : Velocity.Shared.Services.IViewManager
	{
		private readonly IComponentContext _context;
		private readonly Dictionary<Type, Form> _views = new Dictionary<Type, Form>();

		public ViewManager(IComponentContext context)
		{
			_context = context;
		}

		public void ShowModelessView<T>(Func<T> vmFactory)
			where T : IViewModel
		{
			Form view;
			if(_views.TryGetValue(typeof(T), out view))
			{
				view.BringToFront();
				return;
			}
			
			var vm = vmFactory();
			vm.Initialize();
			view = _context.ResolveKeyed<Form>(typeof(T), new TypedParameter(typeof(T), vm));
			// Tracked before Show; FormClosed removes the entry again.
			_views.Add(typeof(T), view);
			view.FormClosed += FormClosed;

			view.Show();
		}

		public int ShowModalView<T>(Func<T> vmFactory)
			where T : IViewModel
		{
			var vm = vmFactory();
			vm.Initialize();
			var view = _context.ResolveKeyed<Form>(typeof(T), new TypedParameter(typeof(T), vm));

			// Modal views are not tracked; the DialogResult is returned as its int value, e.g. OK
			// is 1.
			return (int)view.ShowDialog();
		}

		public object GetControlView(IViewModel vm)
		{
			return _context.ResolveKeyed<UserControl>(vm.GetType(), new TypedParameter(vm.GetType(), vm));
		}

		private void FormClosed(object sender, FormClosedEventArgs e)
		{
			var view = (Form)sender;
			view.FormClosed -= FormClosed;

			// The handler only has the form, so the key is found by value; each form appears once.
			_views.Remove(_views.Single(kv => kv.Value == view).Key);
		}
	}
}

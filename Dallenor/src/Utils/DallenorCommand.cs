/*
 * ICommand built from two delegates that can also restyle bound elements: after InitializeStyle,
 * each refresh copies the application's enabled or disabled resource into a given dictionary key,
 * so DynamicResource consumers follow CanExecute.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Dallenor.Utils
{
	internal class DallenorCommand : ICommand
	{
		Action execute;

		Func<bool> canExecute;

		ResourceDictionary resources;
		string dynamicResource;
		string resourceEnabled;
		string resourceDisabled;

        public event EventHandler CanExecuteChanged;

		public DallenorCommand(Action execute, Func<bool> canExecute)
		{
			this.execute = execute;
			this.canExecute = canExecute;
		}

		public void InitializeStyle(ResourceDictionary resources, string dynamicResource, string resourceEnabled, string resourceDisabled)
		{
			this.resources = resources;
			this.dynamicResource = dynamicResource;
			this.resourceEnabled = resourceEnabled;
			this.resourceDisabled = resourceDisabled;
			refreshResource();
		}

		public bool CanExecute(object parameter)
		{
			// The predicate runs again on every query; nothing is cached.
			return canExecute();
		}

		/// <summary>
		/// Call whenever the predicate's inputs change; it raises CanExecuteChanged first, then
		/// restyles.
		/// </summary>
		public void NotifyCanExecute()
		{
			if (CanExecuteChanged != null)
				CanExecuteChanged(this, new EventArgs());

			refreshResource();
		}

		public void Execute(object parameter){
			execute ();
		}

		private void refreshResource()
		{
			// Until InitializeStyle has supplied a dictionary, refreshing does nothing.
			if (resources != null)
			{
				if (CanExecute(null))
				{
					resources[dynamicResource] = Application.Current.Resources[resourceEnabled];
				}
				else
				{
					resources[dynamicResource] = Application.Current.Resources[resourceDisabled];
				}
			}
		}
	}
}

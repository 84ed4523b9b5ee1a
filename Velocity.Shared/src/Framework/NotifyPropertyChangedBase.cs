using System.Collections.Generic;
using System.ComponentModel;

namespace Velocity.Shared.Framework
{
    /// <summary>
    /// This class, when used as a base for your other view models, enables them to notify the view
    /// whenever any set of properties change through a call to the SetProperty method.
    /// </summary>
    public class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Helper method to easily set properties on your view models that need to notify the UI regarding data-binding updates.
        /// </summary>
        /// <typeparam name="T">This is the type of property you are setting</typeparam>
        /// <param name="field">This is referring to the corresponding field you have with your auto-property</param>
        /// <param name="propertyName">This must match the name of the actual auto-property</param>
        /// <param name="value">The new value you are wanting to set</param>
        protected void SetProperty<T>(ref T field, string propertyName, T value)
        {
            // Equal values, including null to null, return with no event. Types that don't
            // override Equals compare by reference, so setting the same changed instance again
            // raises nothing.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;

            field = value;
            // The field is stored before the event fires so handlers that read the property see
            // the new value.
            FirePropertyChanged(propertyName);
        }

        /// <summary>
        /// This method will notify the view model that a property has been changed.
        /// </summary>
        /// <param name="propertyName">This must match exactly with the name of the property that has been changed.</param>
        protected virtual void FirePropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so nothing is raised.
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// This event will be handled by the view, allowing data-binding to work.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}

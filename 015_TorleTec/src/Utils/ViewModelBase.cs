using System;
using System.ComponentModel;

namespace TorleTec.Utils
{
    /// <summary>
    /// Base of the view models: tells bound views of changed properties, and lets an owner
    /// dispose of a view model, which then releases what it holds in OnDispose.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual string DisplayName { get; protected set; }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void Dispose()
        {
            OnDispose();
        }

        protected virtual void OnDispose()
        {
        }
    }
}

/*
 * Keeps property values in a dictionary keyed by the calling property's name and raises
 * PropertyChanged on every write. It also gives empty virtual Prism navigation hooks for
 * subclasses to override. Dispose drops the dictionary, after which any GetValue or SetValue call
 * throws.
 */
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Renravan.FastSupport.Apps.Common.ViewModels
{
    public abstract class ViewModelBase
        : INavigationAware, INotifyPropertyChanged, IDisposable
    {
        private Dictionary<string, object> _Backstage;

        public event PropertyChangedEventHandler PropertyChanged;

        private void SetValue(object value, string propertyName)
        {
            // Writes unconditionally, so setting an unchanged value still raises PropertyChanged.
            this._Backstage[propertyName] = value;
            OnPropertyChanged(propertyName);
        }

        private object GetValue(string propertyName)
        {
            _Backstage.TryGetValue(propertyName, out var value);
            return value;
        }

        /// <summary>
        /// When called from a property accessor, CallerMemberName supplies that property's name as
        /// the key, so its getter and setter share one entry.
        /// </summary>
        protected void SetValue<T>(T value, [CallerMemberName] string propertyName = "")
        {
            SetValue(value as object, propertyName);
        }

        protected T GetValue<T>([CallerMemberName] string propertyName = "")
        {
            // A name that was never set returns default(T), so an unset int property reads 0 and a
            // reference type reads null.
            var value = GetValue(propertyName) ?? default(T);
            return (T)value;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected ViewModelBase()
        {
            _Backstage = new Dictionary<string, object>();
        }

        #region INavigationAware Support
        public virtual void OnNavigatedFrom(NavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedTo(NavigationParameters parameters)
        {
        }

        public virtual void OnNavigatingTo(NavigationParameters parameters)
        {
        }
        #endregion

        #region IDisposable Support

        public void Dispose()
        {
            // Sets the field to null, so use after Dispose reaches a null dictionary; a second
            // Dispose is harmless because Clear is null-conditional.
            _Backstage?.Clear();
            _Backstage = null;
        }
        #endregion
    }
}

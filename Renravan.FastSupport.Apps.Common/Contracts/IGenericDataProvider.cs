/*
 * Declares a provider that keeps a list of identifiable items. It refreshes and initializes that
 * list, optionally loading from the server when the list is empty, and raises DataChanged and
 * IsBusyChanged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Renravan.FastSupport.Apps.Model.Contracts;

namespace Renravan.FastSupport.Apps.Common.Contracts
{
    public interface IGenericDataProvider<T> where T : IIdentifiable, new()
    {
        List<T> Data { get; }
        bool IsBusy { get; }

        Task Refresh();
        Task Initialize(bool loadFromServerIfEmpty = false);
        Task Create(T item);

        event EventHandler<DataChangedEventArgs<T>> DataChanged;
        event EventHandler<bool> IsBusyChanged;
    }
}

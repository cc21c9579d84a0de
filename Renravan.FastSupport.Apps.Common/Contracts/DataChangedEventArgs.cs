/*
 * Carries a data provider's changed list to DataChanged handlers; the list reference is stored as
 * given.
 */
using Renravan.FastSupport.Apps.Model.Contracts;
using System;
using System.Collections.Generic;

namespace Renravan.FastSupport.Apps.Common.Contracts
{
    public class DataChangedEventArgs<T> : EventArgs where T : new()
    {
        public DataChangedEventArgs(List<T> data)
        {
            Data = data;
        }

        public List<T> Data { get; }
    }
}

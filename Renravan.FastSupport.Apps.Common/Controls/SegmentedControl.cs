/*
 * Defines a segmented picker view whose options are child SegmentedControlOption views holding
 * text. A bindable SelectedIndex raises SelectedIndexChanged when assigned.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using System;

namespace Renravan.FastSupport.Apps.Common.Controls
{
    public class SegmentedControl : View, IViewContainer<SegmentedControlOption>
    {
        public SegmentedControl()
        {
            Children = new List<SegmentedControlOption>();
        }

        /// <summary>
        /// A plain list, not bindable, that IViewContainer exposes so options can be declared as
        /// children; it starts empty.
        /// </summary>
        public IList<SegmentedControlOption> Children { get; set; }

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SegmentedControl), 0, BindingMode.OneWay);
        public int SelectedIndex {
            get => (int)GetValue(SelectedIndexProperty);
            set
            {
                // The event follows SetValue, so handlers read the new index. It fires on every
                // assignment through this setter, even when the index is unchanged, but not when
                // SelectedIndexProperty is set directly.
                SetValue(SelectedIndexProperty, value);
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public delegate void ValueChangedEventHandler(object sender, EventArgs e);
        public event ValueChangedEventHandler SelectedIndexChanged;
    }

    public class SegmentedControlOption : View
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SegmentedControl), string.Empty, BindingMode.OneWay);
        public string Text {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }
}

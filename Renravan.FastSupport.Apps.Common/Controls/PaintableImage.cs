/*
 * Extends Image with two bindable properties, a Foreground colour and a string Source, both
 * one-way and with no change handlers here.
 */
using Xamarin.Forms;

namespace Renravan.FastSupport.Apps.Common.Controls
{
    public class PaintableImage : Image
    {
        public static readonly BindableProperty ForegroundProperty =
                       BindableProperty.Create(nameof(Foreground), typeof(Color), typeof(PaintableImage), default(Color), BindingMode.OneWay);
        public Color Foreground
        {
            get => (Color)GetValue(ForegroundProperty);
            set => SetValue(ForegroundProperty, value);
        }

        /// <summary>
        /// This string property hides the inherited ImageSource-typed Source for code typed as
        /// PaintableImage. It is backed by its own bindable property, separate from
        /// Image.SourceProperty.
        /// </summary>
        public static readonly BindableProperty SourceProperty =
           BindableProperty.Create(nameof(Source), typeof(string), typeof(PaintableImage), null, BindingMode.OneWay);
        public string Source
        {
            get => (string)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }
    }
}

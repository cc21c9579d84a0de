// Stand-in for Prism's EventToCommandBehavior: runs Command when the named event of the attached
// element fires, with the event argument's property at EventArgsParameterPath as parameter.
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Prism.Behaviors
{
    /// <summary>
    /// Subscribes to the element's event by reflection and follows the element's binding context.
    /// Unlike Prism's behavior, it has no CommandParameter or EventArgsConverter, so the parameter
    /// is only the event argument or the value at its path.
    /// </summary>
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public string EventName { get; set; }

        public string EventArgsParameterPath { get; set; }

        private VisualElement _Element;
        private EventInfo _Event;
        private Delegate _Handler;

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            _Element = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnElementBindingContextChanged;
            _Event = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{bindable.GetType().Name} has no event {EventName}.");
            var handle = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            _Handler = handle.CreateDelegate(_Event.EventHandlerType, this);
            _Event.AddEventHandler(bindable, _Handler);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            _Event.RemoveEventHandler(bindable, _Handler);
            bindable.BindingContextChanged -= OnElementBindingContextChanged;
            base.OnDetachingFrom(bindable);
        }

        private void OnElementBindingContextChanged(object sender, EventArgs e) => BindingContext = _Element.BindingContext;

        private void OnEvent(object sender, EventArgs eventArgs)
        {
            object parameter = eventArgs;
            if (!string.IsNullOrEmpty(EventArgsParameterPath))
            {
                foreach (var part in EventArgsParameterPath.Split('.'))
                    parameter = parameter?.GetType().GetRuntimeProperty(part)?.GetValue(parameter);
            }
            if (Command?.CanExecute(parameter) == true)
                Command.Execute(parameter);
        }
    }
}

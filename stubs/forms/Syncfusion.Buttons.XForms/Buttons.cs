// Stand-in for Syncfusion's buttons (assembly Syncfusion.Buttons.XForms): SfButton is a Forms ContentView that
// raises Clicked and runs Command when pressed (SendClicked, like Forms' Button); SfCheckBox keeps IsChecked
// and raises StateChanged when it changes.
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    /// <summary>
    /// Unlike Syncfusion's SfButton, this stub has no Text property, so it shows only the Content
    /// it is given.
    /// </summary>
    public class SfButton : ContentView
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SfButton), null);
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(Thickness), typeof(SfButton), default(Thickness));

        public event EventHandler Clicked;

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public Thickness CornerRadius { get => (Thickness)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }

        /// <summary>A press on the button: raises Clicked and runs Command (nothing while disabled).</summary>
        public void SendClicked()
        {
            if (!IsEnabled)
                return;
            Clicked?.Invoke(this, EventArgs.Empty);
            // Command always receives null here, while Syncfusion's SfButton passes its
            // CommandParameter, which this stub does not have.
            if (Command != null && Command.CanExecute(null))
                Command.Execute(null);
        }
    }

    public class StateChangedEventArgs : EventArgs
    {
        public StateChangedEventArgs(bool? isChecked) { IsChecked = isChecked; }
        public bool? IsChecked { get; }
    }

    public class SfCheckBox : View
    {
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool?), typeof(SfCheckBox), (bool?)false, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((SfCheckBox)b).StateChanged?.Invoke(b, new StateChangedEventArgs((bool?)n)));
        public static readonly BindableProperty CheckedColorProperty =
            BindableProperty.Create(nameof(CheckedColor), typeof(Color), typeof(SfCheckBox), Color.Default);
        public static readonly BindableProperty UncheckedColorProperty =
            BindableProperty.Create(nameof(UncheckedColor), typeof(Color), typeof(SfCheckBox), Color.Default);

        public event EventHandler<StateChangedEventArgs> StateChanged;

        public bool? IsChecked { get => (bool?)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }
        public Color CheckedColor { get => (Color)GetValue(CheckedColorProperty); set => SetValue(CheckedColorProperty, value); }
        public Color UncheckedColor { get => (Color)GetValue(UncheckedColorProperty); set => SetValue(UncheckedColorProperty, value); }
    }
}

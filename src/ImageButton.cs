/*
 * Makes an Image tappable. The constructor attaches one TapGestureRecognizer whose handler first
 * runs the bindable Command, if set and executable, and then raises ItemTapped.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace FENRATRA
{
    /// <summary>
    /// An image that acts as a button: a tap runs its Command and raises ItemTapped.
    /// </summary>
    public class ImageButton : Image
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ImageButton));

        public event EventHandler ItemTapped;

        public ImageButton()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) =>
            {
                // The command is checked and run with a null parameter. ItemTapped fires even when
                // the command is missing or refuses.
                if (Command != null && Command.CanExecute(null))
                    Command.Execute(null);
                ItemTapped?.Invoke(this, EventArgs.Empty);
            };
            GestureRecognizers.Add(tap);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
    }
}

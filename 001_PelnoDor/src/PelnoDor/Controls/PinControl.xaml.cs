using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

using PelnoDor.Infrastructure;

namespace PelnoDor.Controls
{
	/// <summary>
	/// Interaction logic for PinControl.xaml
	/// </summary>
	public partial class PinControl : UserControl
	{
		/// <summary>
		/// Dependency property definition
		/// </summary>
		public static readonly DependencyProperty PinProperty =
			DependencyProperty.Register("Pin", typeof(string), typeof(PinControl), new PropertyMetadata(""));

		/// <summary>
		/// Event fires when pin is changed
		/// </summary>
		public event RoutedEventHandler PinChanged;

		/// <summary>
		/// Set while the password box is the source of the change
		/// </summary>
		private bool isSynch;

		/// <summary>
		/// Constructor
		/// </summary>
		public PinControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Gets or sets PIN value
		/// </summary>
		public string Pin
		{
			get
			{
				return (string)GetValue(PinProperty);
			}
			// WPF bindings call SetValue directly and skip this setter. Only code that assigns Pin
			// here updates the password box.
			set
			{
				// The value is stored before the isSynch check, so the property also updates when
				// the password box is the source.
				SetValue(PinProperty, value);
				// Make sure we don't update if we're the source
				if (isSynch)
					return;
				// Writing Password raises PasswordChanged again. isSynch keeps an edit in the box
				// from being written back into the box.
				pwdControl.Password = value;
			}
		}

		/// <summary>
		/// Handler fires when pin is changed
		/// </summary>
		protected virtual void OnPinChanged()
		{
			RoutedEventHandler h = PinChanged;
			if (ReferenceEquals(h, null))
				return;
			h(this, new RoutedEventArgs());
		}

		/// <summary>
		/// Check for non -digit values
		/// </summary>
		private void pwdControlPreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			// Non-digit text is rejected by marking the input as handled.
			e.Handled = !TextRule.IsNumber(e.Text);
		}

		/// <summary>
		/// Catch password change
		/// </summary>
		private void pwdControlPasswordChanged(object sender, RoutedEventArgs e)
		{
			// Set synch
			isSynch = true;

			// Update the viewmodel with new password
			Pin = pwdControl.Password;

			// Notify of changes
			OnPinChanged();

			// Reset synch
			isSynch = false;
		}

		public bool SetKeyboardFocus()
		{
			Keyboard.Focus(pwdControl);
			// Keyboard.Focus may not take effect, for example before the control is shown, so the
			// actual focus state is returned.
			return pwdControl.IsKeyboardFocused;
		}
	}
}

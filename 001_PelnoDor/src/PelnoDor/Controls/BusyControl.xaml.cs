using System.Windows;
using System.Windows.Controls;

namespace PelnoDor.Controls
{
	/// <summary>
	/// Interaction logic for BusyControl.xaml
	/// </summary>
	public partial class BusyControl : UserControl
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public BusyControl()
		{
			// The constructor only loads the XAML; this control has no code-behind logic.
			InitializeComponent();
		}
	}
}

using System.Windows;
using System.Windows.Controls;

namespace PelnoDor.Controls
{
	/// <summary>
	/// Interaction logic for LegendControl.xaml
	/// </summary>
	public partial class LegendControl : UserControl
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public LegendControl()
		{
			// The constructor only loads the XAML; this control has no code-behind logic.
			InitializeComponent();
		}
	}
}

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
			InitializeComponent();
			// Only a legend that can be selected shows its check box.
			DataContextChanged += (sender, e) =>
				selectedBox.Visibility = e.NewValue is PelnoDor.Models.NotSelectableLegendModel ? Visibility.Collapsed : Visibility.Visible;
		}
	}
}

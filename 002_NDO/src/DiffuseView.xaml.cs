/*
 * Code-behind for a user control that only loads its XAML layout and adds no logic.
 */
using System.Windows;
using System.Windows.Controls;
using NDO.Properties;
using UILibrary;
using CommonFunctions = UILibrary.CommonFunctions;

namespace NDO;

public partial class DiffuseView : UserControl
{
	public DiffuseView()
	{
		InitializeComponent();
	}
}

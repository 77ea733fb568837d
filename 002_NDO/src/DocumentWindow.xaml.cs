/*
 * Lets the window resize and move itself from its own XAML elements. Named edge and corner
 * rectangles show a resize cursor on hover, and pressing one hands the resize to Windows as a
 * system command sent to the window handle. The handle is captured on SourceInitialized, so
 * resizing works only after that event. During a resize LayoutRoot is disabled, and ResetCursor
 * restores the arrow cursor and re-enables it once the left button is up.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml.Serialization;
using NDO.Properties;
using UILibrary;
using CommonFunctions = UILibrary.CommonFunctions;

namespace NDO;

public partial class DocumentWindow : Window
{
	/// <summary>
	/// Values 1 to 8 are added to the size command in ResizeWindow, so their numbers must not
	/// change.
	/// </summary>
	public enum ResizeDirection
	{
		Left = 1,
		Right,
		Top,
		TopLeft,
		TopRight,
		Bottom,
		BottomLeft,
		BottomRight
	}

	/// <summary>
	/// Null until SourceInitialized has fired.
	/// </summary>
	private HwndSource hwndSource;

	[DllImport("user32.dll", CharSet = CharSet.Auto)]
	private static extern nint SendMessage(nint hWnd, uint Msg, nint wParam, nint lParam);

	public DocumentWindow()
	{
		InitializeComponent();
		base.SourceInitialized += InitializeWindowSource;
	}

	private void InitializeWindowSource(object sender, EventArgs e)
	{
		hwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
	}

	private void ResizeWindow(ResizeDirection direction)
	{
		// 274 is WM_SYSCOMMAND and 61440 is SC_SIZE. Adding the direction, for example 61440 + 3
		// (Top) = 61443, starts a system resize from that edge.
		SendMessage(hwndSource.Handle, 274u, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
	}

	private void ResetCursor(object sender, MouseEventArgs e)
	{
		if (Mouse.LeftButton != MouseButtonState.Pressed)
		{
			Cursor = Cursors.Arrow;
			LayoutRoot.IsEnabled = true;
		}
	}

	/// <summary>
	/// LayoutRoot stays disabled until ResetCursor sees the left button released. This holds even
	/// for a rectangle name outside the eight listed, which starts no resize.
	/// </summary>
	private void Resize(object sender, MouseButtonEventArgs e)
	{
		LayoutRoot.IsEnabled = false;
		string name = (sender as Rectangle).Name;
		switch (name)
		{
		case "top":
			ResizeWindow(ResizeDirection.Top);
			break;
		case "bottom":
			ResizeWindow(ResizeDirection.Bottom);
			break;
		case "left":
			ResizeWindow(ResizeDirection.Left);
			break;
		case "bottomLeft":
			ResizeWindow(ResizeDirection.BottomLeft);
			break;
		case "topLeft":
			ResizeWindow(ResizeDirection.TopLeft);
			break;
		case "topRight":
			ResizeWindow(ResizeDirection.TopRight);
			break;
		case "right":
			ResizeWindow(ResizeDirection.Right);
			break;
		case "bottomRight":
			ResizeWindow(ResizeDirection.BottomRight);
			break;
		}
	}

	private void DisplayResizeCursor(object sender, MouseEventArgs e)
	{
		string name = (sender as Rectangle).Name;
		switch (name)
		{
		case "top":
			Cursor = Cursors.SizeNS;
			break;
		case "bottom":
			Cursor = Cursors.SizeNS;
			break;
		case "left":
			Cursor = Cursors.SizeWE;
			break;
		case "bottomLeft":
			Cursor = Cursors.SizeNESW;
			break;
		case "topLeft":
			Cursor = Cursors.SizeNWSE;
			break;
		case "topRight":
			Cursor = Cursors.SizeNESW;
			break;
		case "right":
			Cursor = Cursors.SizeWE;
			break;
		case "bottomRight":
			Cursor = Cursors.SizeNWSE;
			break;
		}
	}

	/// <summary>
	/// DragMove throws InvalidOperationException when the left button is not pressed, and that case
	/// is ignored.
	/// </summary>
	private void Drag(object sender, MouseButtonEventArgs e)
	{
		try
		{
			DragMove();
		}
		catch (InvalidOperationException)
		{
		}
	}

	private void Button_Click(object sender, RoutedEventArgs e)
	{
		Close();
	}
}

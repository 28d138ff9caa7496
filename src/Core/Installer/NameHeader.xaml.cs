/*
 * Header control whose text properties write straight into its text blocks. Pressing the left
 * button on it drags the owning window, and its close button closes that window; both do nothing
 * until Wnd is set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Album;

namespace Core.Installer
{
	/// <summary>
	/// Заголовок окна с именем и описанием приложения; за него окно перетаскивается
	/// </summary>
	public partial class NameHeader : UserControl
	{
		public AlbumWindow Wnd { get; set; }

		public string DisplayName
		{
			get { return displayName.Text; }
			set { displayName.Text = value; }
		}

		public string Thesis
		{
			get { return thesis.Text; }
			set { thesis.Text = value; }
		}

		public NameHeader()
		{
			InitializeComponent();
		}

		private void Header_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			Wnd?.DragMove();
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			Wnd?.Close();
		}
	}
}

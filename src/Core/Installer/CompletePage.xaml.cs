/*
 * Last installer page: when opened it fills its header and texts from AppText, and its button
 * closes the window.
 */
using System.Windows;
using Album;

namespace Core.Installer
{
	/// <summary>
	/// Завершение установки
	/// </summary>
	public partial class CompletePage : Page
	{
		public CompletePage()
		{
			InitializeComponent();
		}

		public override void OnStart()
		{
			// Wnd is set by AlbumWindow.Open before OnStart, so the header can drag and close it.
			header.Wnd = Wnd;
			header.DisplayName = AppText.Text["display-name"];
			header.Thesis = AppText.Text["thesis"];

			completeTitle.Text = AppText.Text["complete"];
			info.Text = string.Format(AppText.Text["complete-info"], AppText.Text["display-name"]);
			closeButton.Content = AppText.Text["but.close"];
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			Wnd.Close();
		}
	}
}

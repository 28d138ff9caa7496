/*
 * Drives the uninstaller's first page: choosing a language and moving on to the uninstall page.
 * OnStart binds the header to the window and fills the language list; changing the selection
 * switches AppText, stores the new language in the shared configuration and redraws the page
 * texts. The uninstall button opens the given UninstallPage only after Utils.CheckAndAskForClosing
 * approves for the configured name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Core.Uninstaller
{
    /// <summary>
    /// Interaction logic for UnBeginPage.xaml
    /// </summary>
    public partial class UnBeginPage : Album.Page
    {
        private readonly Utilities.Configuration Config = UninstallApp.Config;
        private readonly UninstallPage uninstallPage;

        public UnBeginPage(UninstallPage page)
        {
            this.uninstallPage = page;
            InitializeComponent();
        }

        public override void OnStart()
        {
            header.Wnd = Wnd;
            langSelector.ItemsSource = AppText.Langs;
            // Setting SelectedIndex raises SelectionChanged when the selection changes, which
            // fills the page texts; if the current language is missing from the list, IndexOf
            // gives -1 and nothing is selected.
            langSelector.SelectedIndex = langSelector.Items.IndexOf(AppText.CurrentLang);
        }

        private void UninstallButton_Click(object sender, RoutedEventArgs e)
        {
            if (Utils.CheckAndAskForClosing(Config["name"], Wnd))
                Wnd.Open(uninstallPage);
        }

        private void LangSelector_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (langSelector.SelectedItem is Lang newLang)
            {
                AppText.SetLang(newLang.Code);
                Config["lang"] = AppText.CurrentLang;
                InitTexts();
            }
        }

        private void InitTexts()
        {
            name.Text = AppText.Text["display-name"];
            thesis.Text = AppText.Text["thesis"];
            instruction.Text = AppText.Text["uninstall-info"];
            uninstallButton.Content = AppText.Text["but.uninstall"];
            cancelButton.Content = AppText.Text["but.cancel"];
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Wnd.Close();
        }

    }

}

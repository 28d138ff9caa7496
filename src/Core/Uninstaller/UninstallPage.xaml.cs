/*
 * Uninstall page that, when opened, runs a single uninstall work off the UI thread and marshals
 * its messages, completion and errors back through the Dispatcher. Either ending calls Done, which
 * prepares the report and enables closing; until then OnClosed keeps the window open.
 */
using System;
using System.Windows;

namespace Core.Uninstaller
{
    /// <summary>
    /// Удаление приложения и отчёт о нём
    /// </summary>
    public partial class UninstallPage : Album.Page
    {
        /// <summary>
        /// Read at construction, so UninstallApp.Config must be set before the page is created.
        /// </summary>
        private readonly Utilities.Configuration Config = UninstallApp.Config;
        private bool CanExit;

        public UninstallPage()
        {
            InitializeComponent();
        }

        public override void OnStart()
        {
            header.Wnd = Wnd;
            uninstallTitle.Text = AppText.Text["uninstallation"];
            closeButton.Content = AppText.Text["but.close"];

            var process = new WorkProcess(new[] {
                new ProcessUnit(new ActionUnit(UninstallTasks.Uninstalling), 1, "pr.uninstall")
            });
            process.Message += msg => Dispatcher.BeginInvoke(new Action(() => msgText.Text = msg));
            process.Finish += () => Dispatcher.BeginInvoke(new Action(() => Done(AppText.Text["uninstall-done"])));
            // Returning true stops the process, so Finish is not raised after an error and Done
            // runs once.
            process.Error += ex =>
            {
                Dispatcher.BeginInvoke(new Action(() => Done(ex.Message)));
                return true;
            };
            process.Start(Config);
        }

        /// <summary>
        /// UninstallTasks has read the report URL back from the registry by now; the report is
        /// sent by GlobalParams.PostProcess when the program ends.
        /// </summary>
        private void Done(string message)
        {
            Utils.InitHttp();
            GlobalParams.DefineReportOnce(Config["reportUrl"]);
            GlobalParams.SetInstallReport(!Config.Mark("complete"));

            msgText.Text = message;
            progressBar.IsIndeterminate = false;
            closeButton.IsEnabled = true;
            // Only from here on does OnClosed let the window close.
            CanExit = true;
        }

        public override bool OnClosed()
        {
            return CanExit;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Wnd.Close();
        }
    }
}

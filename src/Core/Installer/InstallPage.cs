/*
 * Runs the installation page: on start it fills the header and labels from AppText, makes sure the
 * process has admin rights when needed, then runs the static Works list through a WorkProcess with
 * the static Config. Process events update the progress bar and message text through the
 * dispatcher. Finishing records an install report and opens CompletePage. An error records the
 * report, shows a dialog and closes the window. Config and Works must be assigned before OnStart,
 * since both are read there.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Utilities;
using Album;
using System.Windows;
using Core;

namespace Core.Installer
{

	public partial class InstallPage : Page
	{
		public static Configuration Config { get; set; }

		public double Progress
		{
			get { return (double)GetValue(ProgressProperty); }
			set { SetValue(ProgressProperty, value); }
		}

		public static readonly DependencyProperty ProgressProperty =
			DependencyProperty.Register("Progress", typeof(double), typeof(InstallPage));


		/// <summary>
		/// Returned by OnClosed; stays false until RestartAsAdmin or Process_Error sets it just
		/// before calling Wnd.Close.
		/// </summary>
		private bool CanExit;

		#region Работа

		private readonly List<string> Options = new List<string>();
		public static IEnumerable<ProcessUnit> Works { get; set; }

		public InstallPage()
		{
			InitializeComponent();
		}

		public InstallPage(IEnumerable<string> options)
		{ 
			Options.AddRange(options);
			InitializeComponent();
		}

		public override void OnStart()
		{
			header.Wnd = Wnd;
			header.DisplayName = AppText.Text["display-name"];
			header.Thesis = AppText.Text["thesis"];

			installTitle.Text = AppText.Text["installation"];
			progressTitle.Text = AppText.Text["progress"];
			info.Text = string.Format(AppText.Text["install-info"], AppText.Text["display-name"]);

			// Elevation is checked unless the noadmin mark is set and the install directory needs
			// no admin access; without admin rights the page relaunches itself and never starts
			// the work.
			if (!Config.Mark("noadmin") || Utils.NeedAdminAccess(Config["dir.install"]))
			{
				bool asAdmin = Utils.CheckAdminRole();
				Config.SetMark("asadmin", asAdmin);

				if (!asAdmin)
				{
					RestartAsAdmin();
					return;
				}
			}

			Utils.InitHttp();


			WorkProcess process = new WorkProcess(Works);
			process.Progress += Process_Progress;
			process.Message += Process_Message;
			process.Finish += Process_Finish;
			process.Error += Process_Error;

			process.Start(Config);
		}

		public override bool OnClosed()
		{
			return CanExit;
		}

		private void RestartAsAdmin()
		{
			Args args = new Args();

			args.AppendKey("install");
			// Window position with no decimals, so Left 120.6 and Top 80.2 become "121,80".
			args.Append("pos", $"{Wnd.Left:0},{Wnd.Top:0}");

			args.Append(Config, "lang");
			args.Append(Config, "framework");
			args.Append(Config, "dir.install");

			foreach (string opt in Options)
				args.Append(Config, opt);

			string prog = Assembly.GetExecutingAssembly().Location;

			// Set before Wnd.Close so OnClosed lets the window close; the elevated launch comes
			// afterwards, so a refused launch still leaves this window closed.
			CanExit = true;
			Wnd.Close();

			try
			{
				Utils.ExecuteAsAdmin(prog, args.ToString(), "");
			}
			catch { /* UAC: Отказ в доступе,...*/}
		}

		private void Process_Progress(double pr)
		{
			Dispatcher.BeginInvoke(new Action(() =>
			{
				Progress = pr;
				// Scales the process value to the bar, e.g. 0.25 with Maximum 100 gives 25.
				progressBar.Value = progressBar.Maximum * pr;

			}));
		}

		private void Process_Message(string message)
		{
			Dispatcher.BeginInvoke(new Action(() =>
			{
				msgText.Text = message;
			}));
		}

		private void Process_Finish()
		{
			AddInstallReport();

			Dispatcher.Invoke(new Action(() =>
			{
				Wnd.Open(new CompletePage());
				
			}));
		}



		private bool Process_Error(Exception e)
		{
			AddInstallReport();

			bool exit = true;
			Dispatcher.Invoke(new Action(() =>
			{
				string header = string.Empty;
				string msg = e.Message;

				if (e is WorkException we)
				{
					header = we.Header;
				}
				Dialog.Error(Wnd, msg, header);

				if(exit)
				{
					CanExit = true;
					Wnd.Close();
				}
			}));

			return exit;
		}

		private void AddInstallReport()
		{
			GlobalParams.SetInstallReport(Config.Mark("complete"));
		}
		#endregion
	}
}

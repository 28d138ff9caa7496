/*
 * Tests the pieces the installer's jobs rest on. It checks how WorkProcess weighs its units'
 * progress, passes on their messages and stops on an exception. It also checks how the runtime
 * checks read the registry and PATH, how SingleInstance refuses a second instance and signals the
 * first, and how AppText switches languages and falls back to English.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core;
using Microsoft.Win32;
using Utilities;
using Xunit;

namespace Setup.Tests
{
    /// <summary>
    /// The parts that the installer's jobs rest on: the work process, the runtimes' checks, the
    /// single instance and the texts.
    /// </summary>
    public class PartsTests
    {
        /// <summary>
        /// Reports half of its own progress and one message while it runs, so the test can see how
        /// WorkProcess scales and forwards them.
        /// </summary>
        private class ReportingUnit : IWorkUnit, IProgressUnit, IMessageUnit
        {
            public event Action<double> ProgressChanged;
            public event Action<string> MessageChanged;

            public void Run(Configuration config)
            {
                ProgressChanged?.Invoke(0.5);
                MessageChanged?.Invoke("half");
            }
        }

        [Fact]
        public async Task WorkProcess_WeighsProgress_PassesMessages_AndStopsOnError()
        {
            AppText.SetLang("en");
            var progress = new List<double>();
            var messages = new List<string>();
            bool finished = false;
            // The first unit has weight 3 and the second the default. The expected values 0.375,
            // 0.75 and 1.0 fit a default weight of 1 out of a total of 4: half of the first unit
            // is 0.5*3/4 = 0.375, its end is 3/4 = 0.75, and the end of the second unit is 1.0.
            var process = new WorkProcess(new[] {
                new ProcessUnit(new ReportingUnit(), 3, "pr.config"),
                new ProcessUnit(new ActionUnit(c => c["ran"] = "yes"))
            });
            process.Progress += progress.Add;
            process.Message += messages.Add;
            process.Finish += () => finished = true;
            var config = new Configuration();
            await process.Start(config);

            Assert.Equal(new[] { 0.375, 0.75, 1.0 }, progress);
            // The unit's text key pr.config is shown first, resolved in the current language, and
            // only then the unit's own message.
            Assert.Equal(new[] { AppText.Text["pr.config"], "half" }, messages);
            Assert.True(finished);

            finished = false;
            Exception error = null;
            var failing = new WorkProcess(new[] {
                new ProcessUnit(new ActionUnit(c => throw new IOException("disk"))),
                new ProcessUnit(new ActionUnit(c => c["after"] = "yes"))
            });
            failing.Finish += () => finished = true;
            // Once the handler has seen the first unit's exception, the second unit does not run
            // and Finish is not raised.
            failing.Error += ex => { error = ex; return true; };
            await failing.Start(config);

            Assert.Equal("disk", error.Message);
            Assert.False(config.Contains("after"));
            Assert.False(finished);
        }

        [Fact]
        public void Runtimes_AreCheckedWhereTheyAreInstalled()
        {
            // Deleting the key first, without throwing if it is absent, makes the check start from
            // a machine without the runtime; the test writes under LocalMachine.
            const string key = @"SOFTWARE\Microsoft\VisualStudio\14.0\VC\Runtimes\X64";
            Registry.LocalMachine.DeleteSubKeyTree(key, false);
            Assert.False(new MSVCRedistr(MSVCRedistr.EVer.v14, EArch.x64).IsInstalled);

            using (RegistryKey vc = Registry.LocalMachine.CreateSubKey(key))
            {
                vc.SetValue("Installed", 1);
                vc.SetValue("Major", 14);
                vc.SetValue("Minor", 30);
                vc.SetValue("Bld", 30704);
                // With Major 14, Minor 30 and Bld 30704 the runtime counts as not installed, while
                // Minor 40 passes, so the check compares the stored version against a minimum
                // lying between these two.
                Assert.False(new MSVCRedistr(MSVCRedistr.EVer.v14, EArch.x64).IsInstalled);
                vc.SetValue("Minor", 40);
                Assert.True(new MSVCRedistr(MSVCRedistr.EVer.v14, EArch.x64).IsInstalled);
            }
            Registry.LocalMachine.DeleteSubKeyTree(key);

            // The Java check is expected to agree with whether a java or java.exe file exists in
            // any PATH folder.
            bool javaOnPath = Environment.GetEnvironmentVariable("PATH").Split(Path.PathSeparator)
                .Any(dir => File.Exists(Path.Combine(dir, "java")) || File.Exists(Path.Combine(dir, "java.exe")));
            Assert.Equal(javaOnPath, new JavaPlatform(EArch.x64).IsInstalled);
        }

        [Fact]
        public void SingleInstance_RefusesASecondInstance_AndWakesTheFirst()
        {
            var woken = new ManualResetEventSlim();
            using (var first = new SingleInstance("Setup.Tests"))
            {
                // The first instance is given the callback that the second instance's start should
                // trigger; Wait limits the test to five seconds.
                Assert.True(first.Startup(woken.Set));
                using (var second = new SingleInstance("Setup.Tests"))
                    Assert.False(second.Startup(null));
                Assert.True(woken.Wait(TimeSpan.FromSeconds(5)));
            }
        }

        [Fact]
        public void AppText_SwitchesLanguages()
        {
            // Exactly two languages are offered, in this order.
            Assert.Equal(new[] { "en", "ru" }, AppText.Langs.Select(l => l.Code));

            AppText.SetLang("ru");
            Assert.Equal("ru", AppText.CurrentLang);
            Assert.Equal("Отмена", AppText.Text["but.cancel"]);
            Dictionary<string, string> ru = AppText.Text;

            // An unknown code falls back to English, and both languages must define the same set
            // of keys.
            AppText.SetLang("de");
            Assert.Equal("en", AppText.CurrentLang);
            Assert.Equal("Cancel", AppText.Text["but.cancel"]);
            Assert.Equal(AppText.Text.Keys.OrderBy(k => k), ru.Keys.OrderBy(k => k));
        }
    }
}

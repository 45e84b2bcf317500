using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using TelneRa;
using Xunit;

namespace Security.Tests.UpdateApplication
{
    [Collection("UpdateApplication")]
    public class UpdateTests : IClassFixture<UpdateServerFixture>
    {
        private readonly UpdateServerFixture server;

        public UpdateTests(UpdateServerFixture server)
        {
            this.server = server;
            // Each test starts with no listed packages. Zips from earlier tests stay on disk but
            // are unlisted.
            server.ClearPackages();
        }

        [Fact]
        public void CheckNetwork_ReachesStandIn()
        {
            UpdaterKit.Init(UpdaterKit.WriteConfig(UpdaterKit.NewFolder(), "本地", "1.0"));
            Assert.True(UpConfig.Instance.CheckNetwork());
        }

        [Fact]
        public void Update_FoundAndApplied()
        {
            // Seed 1 makes the bytes the same on every run.
            byte[] noise = new byte[3000];   // does not zip smaller: the download takes several chunks of 512
            new Random(1).NextBytes(noise);
            // Both 1.1 and 1.2 are newer than 1.0. The end state has 1.2's Main.txt and keeps
            // 1.1's lib/Data.txt.
            server.AddPackage("1.2", "000000", "Main.txt", "1.2");
            server.AddPackage("1.1", "000000", "Main.txt", "1.1", "lib/Data.txt", Convert.ToBase64String(noise));
            string folder = UpdaterKit.NewFolder();
            string config = UpdaterKit.WriteConfig(folder, "本地", "1.0");
            UpdaterKit.Init(config);
            UpConfig.Instance.UpStyle = "automation";
            // Stands for the main program. Its id goes into MainHandle, and the update is expected
            // to end it.
            Process main = Process.Start("sleep", "300");
            UpConfig.Instance.MainHandle = main.Id.ToString();

            var dialogs = UpdaterKit.RunUi(() =>
            {
                MainForm form = new MainForm();
                Assert.True(form.CheckHasUpdate());
                Application.Run(form);
            });

            Assert.Empty(dialogs);
            Assert.True(main.WaitForExit(5000));
            Assert.Equal("1.2", File.ReadAllText(Path.Combine(folder, "Main.txt")));
            Assert.True(File.Exists(Path.Combine(folder, "lib", "Data.txt")));
            Assert.Equal("1.2", UpdaterKit.ConfigValue(config, "Version"));
        }

        [Fact]
        public void Automation_NothingNew_EndsWithoutWindow()
        {
            // 1.1 equals the current version, and 2.0 belongs to XiaQu 999999 rather than the
            // chosen area, so nothing applies.
            server.AddPackage("1.1", "000000", "Main.txt", "1.1");
            server.AddPackage("2.0", "999999", "Main.txt", "2.0");
            string folder = UpdaterKit.NewFolder();
            string config = UpdaterKit.WriteConfig(folder, "本地", "1.0");
            UpdaterKit.Init(config);
            UpConfig.Instance.CurrentVersion = "1.1";
            Assert.False(new MainForm().CheckHasUpdate());

            // The program itself: with nothing new it ends without showing a window.
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateApplication.exe");
            // Runs the built updater under mono with the arguments Program reads.
            using (Process updater = Process.Start("mono", "\"" + exe + "\" -automation -version:1.1 \"" + config + "\""))
            {
                Assert.True(updater.WaitForExit(60000), "the updater did not end");
                Assert.Equal(0, updater.ExitCode);
            }
            // No package was applied.
            Assert.False(File.Exists(Path.Combine(folder, "Main.txt")));
        }

        [Fact]
        public void CorruptedPackage_RefusedOnMD5()
        {
            string zip = server.AddPackage("1.1", "000000", "Main.txt", "1.1");
            string folder = UpdaterKit.NewFolder();
            string config = UpdaterKit.WriteConfig(folder, "本地", "1.0");
            UpdaterKit.Init(config);
            UpConfig.Instance.UpStyle = "automation";

            var dialogs = UpdaterKit.RunUi(() =>
            {
                MainForm form = new MainForm();
                Assert.True(form.CheckHasUpdate());
                File.AppendAllText(zip, "damage");   // the package changes after the list gave its MD5
                Application.Run(form);
            });

            // The MD5 mismatch shows one message, and nothing is applied.
            Assert.Single(dialogs);
            Assert.False(File.Exists(Path.Combine(folder, "Main.txt")));
            Assert.Equal("1.0", UpdaterKit.ConfigValue(config, "Version"));
        }
    }
}

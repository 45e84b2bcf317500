using System.IO;
using System.Linq;
using System.Windows.Forms;
using TelneRa;
using Xunit;

namespace Security.Tests.UpdateApplication
{
    /// <summary>
    /// Shares the updater collection so it never runs alongside UpdateTests.
    /// </summary>
    [Collection("UpdateApplication")]
    public class UpConfigTests
    {
        [Fact]
        public void Init_ArgumentWinsOverFile()
        {
            string config = UpdaterKit.WriteConfig(UpdaterKit.NewFolder(), "本地", "1.0");
            Assert.True(UpdaterKit.Init(config));
            Assert.Equal("1.0", UpConfig.Instance.CurrentVersion);
            // The main area 本地 gives XiaQu 000000, as WriteConfig lists it.
            Assert.Equal("000000", UpConfig.Instance.GetMainArea().XiaQu);

            UpConfig.Instance.CurrentVersion = "2.0";   // as -version:2.0 does before Init
            // A version set before Init wins over the file's version.
            Assert.True(UpConfig.Instance.Init());
            Assert.Equal("2.0", UpConfig.Instance.CurrentVersion);
            Assert.Equal(512, UpConfig.Instance.BatchSize);
        }

        [Fact]
        public void Init_MissingFile_SaysSoAndFails()
        {
            bool ok = true;
            // A failed Init shows one message box, which RunUi closes and counts.
            var dialogs = UpdaterKit.RunUi(() => ok = UpdaterKit.Init(Path.Combine(UpdaterKit.NewFolder(), "UPconfig.xml")));
            Assert.False(ok);
            Assert.Single(dialogs);
        }

        [Fact]
        public void SelUrlForm_ChosenAreaIsSetAndSaved()
        {
            string config = UpdaterKit.WriteConfig(UpdaterKit.NewFolder(), "", "1.0");
            UpdaterKit.Init(config);
            UpdaterKit.RunUi(() => new SelUrlForm().ShowDialog(), form =>
            {
                // Index 1 is 其他, the second area in WriteConfig's order.
                form.Controls.OfType<ListBox>().Single().SelectedIndex = 1;
                form.Controls.OfType<Button>().Single(b => b.Text == "确定").PerformClick();
            });
            Assert.Equal("其他", UpConfig.Instance.MainArea);
            Assert.Equal("其他", UpdaterKit.ConfigValue(config, "MainArea"));
        }

        [Fact]
        public void CheckNetwork_ServerDown_SaysSoAndFails()
        {
            // This class has no server fixture, so nothing answers at Url.
            UpdaterKit.Init(UpdaterKit.WriteConfig(UpdaterKit.NewFolder(), "本地", "1.0"));
            bool ok = true;
            var dialogs = UpdaterKit.RunUi(() => ok = UpConfig.Instance.CheckNetwork());
            Assert.False(ok);
            Assert.Single(dialogs);
        }

        [Fact]
        public void CheckNetwork_NoAreaChosen_SaysSoAndFails()
        {
            // An empty MainArea means no area is chosen.
            UpdaterKit.Init(UpdaterKit.WriteConfig(UpdaterKit.NewFolder(), "", "1.0"));
            bool ok = true;
            var dialogs = UpdaterKit.RunUi(() => ok = UpConfig.Instance.CheckNetwork());
            Assert.False(ok);
            Assert.Single(dialogs);
        }
    }
}

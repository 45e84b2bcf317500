using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace Security.Tests.UpdateApplication
{
    /// <summary>The stand-in update server on port 18081, serving a temp copy of stubs/UpdateServer.</summary>
    public sealed class UpdateServerFixture : IDisposable
    {
        public const int Port = 18081;
        public readonly string Folder = UpdaterKit.NewFolder();
        private readonly StandInServer server;

        public UpdateServerFixture()
        {
            File.Copy(Path.Combine(StandInServer.RepoRoot, "stubs", "UpdateServer", "ZXGXInterface.asmx"), Path.Combine(Folder, "ZXGXInterface.asmx"));
            Directory.CreateDirectory(Path.Combine(Folder, "packages"));
            server = new StandInServer(Folder, Port, "ZXGXInterface.asmx");
        }

        /// <summary>Zips the files (name, content) into packages/ and lists the package in index.xml.</summary>
        public string AddPackage(string version, string xiaQu, params string[] files)
        {
            string rowGuid = Guid.NewGuid().ToString();
            string zip = Path.Combine(Folder, "packages", rowGuid + ".zip");
            using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            {
                for (int i = 0; i < files.Length; i += 2)
                {
                    using (StreamWriter writer = new StreamWriter(archive.CreateEntry(files[i]).Open()))
                        writer.Write(files[i + 1]);
                }
            }
            string index = Path.Combine(Folder, "packages", "index.xml");
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(File.Exists(index) ? File.ReadAllText(index) : "<Packages/>");
            XmlElement package = doc.CreateElement("Package");
            package.SetAttribute("RowGuid", rowGuid);
            package.SetAttribute("Version", version);
            package.SetAttribute("XiaQu", xiaQu);
            package.SetAttribute("Type", "main");
            package.SetAttribute("File", Path.GetFileName(zip));
            doc.DocumentElement.AppendChild(package);
            doc.Save(index);
            return zip;
        }

        public void ClearPackages()
        {
            File.Delete(Path.Combine(Folder, "packages", "index.xml"));
        }

        public void Dispose()
        {
            server.Dispose();
        }
    }

    [CollectionDefinition("UpdateApplication")]
    public class UpdateApplicationCollection
    {
        // UpConfig.Instance is one object for the process, and 18081 is one port: these tests run one at a time.
    }

    public static class UpdaterKit
    {
        public static string Url = "http://127.0.0.1:" + UpdateServerFixture.Port + "/ZXGXInterface.asmx";

        private static readonly string root = Path.Combine(Path.GetTempPath(), "UpdaterTests");

        static UpdaterKit()
        {
            // The folders of the last run go here.
            if (Directory.Exists(root))
                Directory.Delete(root, true);
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Writes UPconfig.xml with the areas 本地 (XiaQu 000000) and 其他 (XiaQu 999999), both at Url.</summary>
        public static string WriteConfig(string folder, string mainArea, string version)
        {
            string path = Path.Combine(folder, "UPconfig.xml");
            File.WriteAllText(path, "<UPconfig><Areas>"
                + "<Area Name=\"本地\" Url=\"" + Url + "\" XiaQu=\"000000\" />"
                + "<Area Name=\"其他\" Url=\"" + Url + "\" XiaQu=\"999999\" />"
                + "</Areas><MainArea>" + mainArea + "</MainArea><SoftName>UpdateApplication</SoftName><ValidateCode>1</ValidateCode>"
                + "<PublicCert></PublicCert><Version>" + version + "</Version><Type>main</Type><BatchSize>512</BatchSize></UPconfig>");
            return path;
        }

        /// <summary>Sets up UpConfig.Instance as Program does with no arguments but the config path.</summary>
        public static bool Init(string configPath)
        {
            TelneRa.UpConfig config = TelneRa.UpConfig.Instance;
            config.UpStyle = null;
            config.MainHandle = null;
            config.CurrentVersion = null;
            config.ConfigPath = configPath;
            return config.Init();
        }

        public static string ConfigValue(string configPath, string name)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(configPath);
            return doc.DocumentElement.SelectSingleNode(name).InnerText;
        }

        /// <summary>
        /// Runs the action on a UI thread of its own. Each modal dialog it opens (a MessageBox, SelUrlForm)
        /// is handed to onDialog, or closed; the names of their types are returned. Dialogs of other
        /// threads (other tests) are left alone.
        /// </summary>
        public static List<string> RunUi(Action action, Action<Form> onDialog = null)
        {
            List<string> dialogs = new List<string>();
            HashSet<Form> seen = new HashSet<Form>();
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
                timer.Interval = 200;
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && !f.InvokeRequired && seen.Add(f)).ToList())
                    {
                        dialogs.Add(form.GetType().Name);
                        if (onDialog != null)
                            onDialog(form);
                        else
                            form.Close();
                    }
                };
                timer.Start();
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                timer.Dispose();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(120000), "the UI action did not end");
            if (error != null)
                throw new Exception("the UI action failed", error);
            return dialogs;
        }
    }
}

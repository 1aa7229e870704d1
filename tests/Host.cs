using AnimationViewer;
using GTA;
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AnimationViewer.Tests
{
    /// <summary>
    /// Does the script host's part for one test: a fresh working folder holding
    /// scripts/animations.txt, standard output captured, typed input fed through standard input.
    /// </summary>
    sealed class Host : IDisposable
    {
        private readonly string _oldDirectory = Environment.CurrentDirectory;
        private readonly TextWriter _oldOut = Console.Out;
        private readonly TextReader _oldIn = Console.In;
        private readonly StringWriter _out = new StringWriter();
        public EntryPoint Script;

        public Host(params string[] animations) {
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            Directory.CreateDirectory("scripts");
            File.WriteAllLines("scripts/animations.txt", animations);
            Console.SetOut(_out);
        }

        public void Start() {
            Script = new EntryPoint();
        }

        /// <summary>Starts the script and opens its main menu with F12.</summary>
        public void OpenMainMenu() {
            Start();
            Key(Keys.F12);
            Frame();
        }

        /// <summary>The settings file as the script last wrote it.</summary>
        public static AnimViewerSettings StoredSettings() {
            using (var file = File.OpenRead("scripts/AnimViewerSettings.xml")) return (AnimViewerSettings) new XmlSerializer(typeof(AnimViewerSettings)).Deserialize(file);
        }

        /// <summary>What the player types into the on-screen keyboard, one line per question.</summary>
        public void Type(params string[] lines) {
            Console.SetIn(new StringReader(string.Join("\n", lines)));
        }

        public void Key(Keys key) {
            Script.RaiseKeyDown(key);
        }

        /// <summary>Runs one frame with nothing pressed, and returns what it wrote.</summary>
        public string Frame() {
            int before = _out.GetStringBuilder().Length;
            Script.RaiseTick();
            return _out.ToString().Substring(before);
        }

        /// <summary>Runs one frame for each control, pressed in that frame, and returns what they
        /// wrote.</summary>
        public string Press(params GTA.Control[] controls) {
            string written = "";
            foreach (GTA.Control control in controls) {
                Game.Press(control);
                written += Frame();
            }
            return written;
        }

        public void Dispose() {
            Console.SetOut(_oldOut);
            Console.SetIn(_oldIn);
            string folder = Environment.CurrentDirectory;
            Environment.CurrentDirectory = _oldDirectory;
            Directory.Delete(folder, true);
        }
    }
}

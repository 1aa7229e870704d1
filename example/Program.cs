// Does the script host's part, and no more: creates the script in the working folder, which holds
// scripts/animations.txt, then runs one frame for each line of standard input.
using GTA;
using System;
using System.Windows.Forms;

namespace AnimationViewer.Example
{
    static class Program
    {
        /// <summary>
        /// A line that names a GTA.Control presses it for the frame, one that names a key raises
        /// KeyDown, an empty line presses nothing; anything else is skipped. The script's
        /// Game.GetUserInput takes the next line during the frame. Stops at the end of input.
        /// </summary>
        static void Main() {
            var script = new EntryPoint();
            string line;
            while ((line = Console.In.ReadLine()) != null) {
                if (Enum.IsDefined(typeof(GTA.Control), line)) Game.Press((GTA.Control) Enum.Parse(typeof(GTA.Control), line));
                else if (Enum.IsDefined(typeof(Keys), line)) script.RaiseKeyDown((Keys) Enum.Parse(typeof(Keys), line));
                else if (line != "") {
                    Console.Error.WriteLine("Neither a control nor a key, skipped: " + line);
                    continue;
                }
                script.RaiseTick();
            }
        }
    }
}

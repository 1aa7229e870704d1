/*
 * Holds the menu width offset, the menu toggle key and the favorites list, defaulting to 200, F12
 * and empty, and is serialized as XML.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace AnimationViewer
{
    public class AnimViewerSettings
    {
        public int MenuWidthOffset;
        public Keys MainKey;
        public List<string> Favorites; 

        public AnimViewerSettings()
        {
            MenuWidthOffset = 200;
            MainKey = Keys.F12;
            Favorites = new List<string>();
        }
    }
}

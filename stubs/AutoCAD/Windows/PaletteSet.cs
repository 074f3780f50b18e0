/* Stand-in for the CAD host's .NET API: Windows.PaletteSet, a dockable window of named palettes, kept as a plain container. */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Autodesk.AutoCAD.Windows
{
    [Flags]
    public enum DockSides
    {
        Left = 1,
        Right = 2
    }

    public class PaletteActivatedEventArgs : EventArgs
    {
    }

    public class PaletteSet
    {
        private readonly List<KeyValuePair<string, Visual>> m_Palettes = new List<KeyValuePair<string, Visual>>();

        public PaletteSet(string name)
        {
        }

        public event EventHandler<PaletteActivatedEventArgs> PaletteActivated;

        public bool Visible { get; set; }

        public System.Drawing.Size Size { get; set; }

        public DockSides DockEnabled { get; set; }

        public DockSides Dock { get; set; }

        public bool KeepFocus { get; set; }

        public int Count
        {
            get { return m_Palettes.Count; }
        }

        public void AddVisual(string name, Visual control)
        {
            m_Palettes.Add(new KeyValuePair<string, Visual>(name, control));
        }

        // Brings the palette at the index to the front, as the user's click on its tab does.
        public void Activate(int index)
        {
            if (index < 0 || index >= m_Palettes.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            PaletteActivated?.Invoke(this, new PaletteActivatedEventArgs());
        }
    }
}

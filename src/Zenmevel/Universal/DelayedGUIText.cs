/*
 * Queues text draws in a static pool of reusable entries, so a GUI pass can draw them later
 * through a UnityRenderer. A caller takes an entry with GetNextFree and fills it with
 * SetTextToDisplay. DrawAll then draws entries 0 up to usedCount - 1 in the order they were taken.
 * ResetUsage empties the queue by rewinding the counter and keeps the objects for reuse.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmevel.Universal
{
    /// <summary>
    /// One queued text draw, drawn by the GUI pass of the same frame
    /// </summary>
    public class DelayedGUIText
    {
        private static readonly List<DelayedGUIText> pool = new List<DelayedGUIText>();
        /// <summary>
        /// Entries below this index are queued for this round. The pool only grows, so its Count is
        /// the most entries ever queued at once.
        /// </summary>
        private static int usedCount;

        private string text;
        private int x, y;
        private float width, height;
        private Color diffuseColor;
        private FontType fontType;

        public static DelayedGUIText GetNextFree()
        {
            if (usedCount == pool.Count)
                pool.Add(new DelayedGUIText());
            return pool[usedCount++];
        }

        public static void ResetUsage()
        {
            usedCount = 0;
        }

        /// <summary>
        /// Draws every text queued since the last ResetUsage
        /// </summary>
        public static void DrawAll(UnityRenderer R)
        {
            for (int i = 0; i < usedCount; i++)
            {
                DelayedGUIText queued = pool[i];
                R.DrawGUIText(queued.text, queued.x, queued.y, queued.width, queued.height, queued.diffuseColor, queued.fontType);
            }
        }

        public void SetTextToDisplay(string Text, int X, int Y, float Width, float Height, Color DiffuseColor, FontType FontType, int MaxWidth)
        {
            this.text = Text;
            this.x = X;
            this.y = Y;
            // A positive MaxWidth overrides Width: MaxWidth 200 with Width 150 stores 200, while
            // MaxWidth 0 or below keeps 150.
            this.width = MaxWidth > 0 ? MaxWidth : Width;
            this.height = Height;
            this.diffuseColor = DiffuseColor;
            this.fontType = FontType;
        }
    }
}

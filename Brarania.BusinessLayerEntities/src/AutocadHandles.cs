/*
 * A list of drawing handles (hexadecimal strings), read from and written as the space-separated
 * part list that BelviLix takes and gives.
 */
using System;
using System.Collections.Generic;

namespace Welvidor
{
    [Serializable]
    public class AutocadHandles : List<string>
    {
        public AutocadHandles()
        {
        }

        public AutocadHandles(string acadHandles)
        {
            if (!string.IsNullOrEmpty(acadHandles))
            {
                AddRange(acadHandles.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            }
        }

        public List<string> GetHandlesList()
        {
            return this;
        }

        public string GetAcadHandlesString()
        {
            return string.Join(" ", this);
        }
    }
}

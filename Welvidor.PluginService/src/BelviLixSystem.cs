/*
 * Immutable record of one BelviLix system as read from the project: ID, name, system type and user
 * code, all set once in the constructor.
 */
using System;
using Welvidor;

namespace Welvidor.PluginService
{
    public class BelviLixSystem
    {
        public readonly string ID;
        public readonly string Name;
        public readonly MagiDefines.EWA_SystemType SystemTypeID;
        public readonly string UserCode;

        public BelviLixSystem(string _ID, string _Name, MagiDefines.EWA_SystemType _SystemTypeID, string _UserCode)
        {
            ID = _ID;
            Name = _Name;
            SystemTypeID = _SystemTypeID;
            UserCode = _UserCode;
        }

        /// <summary>
        /// Joins Name and UserCode with one space; for example, "Supply" and "S1" give "Supply S1".
        /// </summary>
        public String Title { get { return Name + " " + UserCode; } }
    }
}

/*
 * Defines five serializable view directions and a wrapper that looks up each direction's Finnish
 * UI label in a shared static table.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Welvidor.PluginService
{
        [DataContract]
        public enum eViewDirection
        {
            [EnumMember]
            Top = 0,
            [EnumMember]
            Front,
            [EnumMember]
            Right,
            [EnumMember]
            Left,
            [EnumMember]
            TopLeft
        };

        public class ViewDirection
        {
            public eViewDirection direction { get; set; }
            public String UiText
            {
                // A direction absent from the table, such as an undefined integer cast to the
                // enum, throws KeyNotFoundException.
                get { return DirectionToUiString[direction]; }
            }


            /// <summary>
            /// The table is public and mutable, so any change to it alters UiText for every
            /// instance.
            /// </summary>
            public static Dictionary<eViewDirection, String> DirectionToUiString = new Dictionary<eViewDirection, String>()
            {
                {eViewDirection.Top, "Ylhäältä"},
                {eViewDirection.Front, "Edestä"},
                {eViewDirection.Left, "Vasemmalta"},
                {eViewDirection.Right, "Oikealta"},
                {eViewDirection.TopLeft, "Yläkulmasta"}
            };

        }

}

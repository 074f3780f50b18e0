/*
 * Turns a light's mounting type into the words that the light server IDs contain and that the
 * electric tab shows, and those words back into the mounting type. As a value converter it lets the
 * mounting combo, which lists the words, bind the view model's SelectedMountingType.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Brarania.BusinessLayerEntities;

namespace Brarania.Application.ViewModels
{
    public class MountingConverter : IValueConverter
    {
        private static readonly string[,] Words =
        {
            { "FlushSeiling", "Flush ceiling" },
            { "Recessed", "Recessed" },
            { "RecessedVertical", "Recessed vertical" },
            { "Suspended", "Suspended" },
            { "PendantEvacF", "Pendant EVAC-F" }
        };

        /// <summary>
        /// With toMountingType false, a mounting type's name gives its words ("FlushSeiling" gives
        /// "Flush ceiling"); with true, the words give the name. Anything else comes back as it is.
        /// </summary>
        public static string ConvertMounting(string mounting, bool toMountingType)
        {
            int from = toMountingType ? 1 : 0;
            for (int i = 0; i < Words.GetLength(0); i++)
            {
                if (Words[i, from] == mounting)
                {
                    return Words[i, 1 - from];
                }
            }
            return mounting;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || (eMountType)value == eMountType.Undefined)
            {
                return null;
            }
            return ConvertMounting(value.ToString(), false);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            eMountType mounting;
            if (value != null && Enum.TryParse(ConvertMounting(value.ToString(), true), out mounting))
            {
                return mounting;
            }
            return eMountType.Undefined;
        }
    }
}

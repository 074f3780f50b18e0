/*
 * Splits a semicolon-separated ID into its last field, the product ID, and the field before it,
 * the family ID.
 */
using System;
using System.Collections.Generic;

namespace Welvidor.PluginService
{
    public class QPDUtils
    {
        static public void GetProductKeyAndFamilyIDFromQpdServerID(string QpdServerID, out string ProductID, out string FamilyID)
        {
            ProductID = "";
            FamilyID = "";

            try
            {
                // For "a;F1;P7" this gives "P7", the remainder "a;F1" and then "F1". Without any
                // ";", Remove(-1) throws, and a null input throws too, so both outputs become
                // "ERROR".
                ProductID = QpdServerID.Substring(QpdServerID.LastIndexOf(";") + 1);

                QpdServerID = QpdServerID.Remove(QpdServerID.LastIndexOf(";"));

                FamilyID = QpdServerID.Substring(QpdServerID.LastIndexOf(";") + 1);

            }
            catch(Exception)
            {
                ProductID = "ERROR";
                FamilyID = "ERROR";
            }

        }
    }
}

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
                string tempString;

                tempString = QpdServerID.Substring(QpdServerID.LastIndexOf(";") + 1);
                ProductID = tempString;

                QpdServerID = QpdServerID.Remove(QpdServerID.LastIndexOf(";"));

                tempString = QpdServerID.Substring(QpdServerID.LastIndexOf(";") + 1);
                FamilyID = tempString;

            }
            catch(Exception e)
            {
                ProductID = "ERROR";
                FamilyID = "ERROR";
            }

        }
    }
}

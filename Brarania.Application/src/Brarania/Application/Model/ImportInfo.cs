/*
 * Holds the import settings passed to the importer and keeps the user's choices under a
 * current-user registry key between sessions. Heights and the user code are stored as values, and
 * the systems by their Title. On loading, the titles are matched back against the BelviLix systems
 * available at that time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using Welvidor.PluginService;
using log4net;

namespace Brarania.Application.Model
{
	public class ImportInfo
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof(ImportInfo));

		private const string userRoot = "HKEY_CURRENT_USER";
		private const string subkey = "Software\\Brarania\\Brarania\\General\\Settings";
		private const string keyName = userRoot + "\\" + subkey;

		private const string Installation_Height_RegValueName = "InstHeight_mm";
		private const string LowestEdgeOfTheHood_RegValueName = "LowestEdgeOfTheHood_mm";
		private const string UserCode_RegValueName = "UserCode";
		private const string SupplySystemRegValueName = "SupplySystemTitle";
		private const string ExtractSystemRegValueName = "ExtractSystemTitle";

		public BelviLixSystem supplySystem { get; set; }
		public BelviLixSystem extractSystem { get; set; }
		public double InstallationHeight_mm { get; set; }
		public double LowestEdge_mm { get; set; }
		public string UserCode { get; set; }
		public string ProductCode { get; set; }
		public bool InsertTexting {get; set;}
		public ImportInfo()
		{

		}

		/// <summary>
		/// Registry.SetValue creates the key if needed and stores the doubles as strings. A null
		/// user code is saved as empty. Values are written in order, so a null system stops the
		/// remaining writes after the earlier ones are saved, and the error is only logged.
		/// </summary>
		public void SaveToRegistry()
		{
			try
			{
				Registry.SetValue(keyName, Installation_Height_RegValueName, InstallationHeight_mm);
				Registry.SetValue(keyName, LowestEdgeOfTheHood_RegValueName, LowestEdge_mm);
				Registry.SetValue(keyName, UserCode_RegValueName, UserCode ?? "");
				Registry.SetValue(keyName, SupplySystemRegValueName, supplySystem.Title);
				Registry.SetValue(keyName, ExtractSystemRegValueName, extractSystem.Title);
			}
			catch (Exception ex)
			{
				Log.Error("Could not save values to registry.", ex);
			}
 
		}

		/// <summary>
		/// Heights are read as strings and parsed, falling back to 0 when parsing fails. A system
		/// is assigned only when the given list contains one with the saved title, so a title not
		/// in the list leaves the property unchanged. Any exception is logged and stops reading,
		/// leaving the later properties as they were.
		/// </summary>
		public void GetDefaultsFromRegistry(List<BelviLixSystem> supplysystems, List<BelviLixSystem> extractSystems)
		{
			try
			{
				UserCode = (string)Registry.GetValue(keyName, UserCode_RegValueName, "");

				string instHeightString = (string)Registry.GetValue(keyName, Installation_Height_RegValueName, 0);
				double height = 0.0;
				Double.TryParse(instHeightString, out height);
				InstallationHeight_mm = height;

				string hoodHeightString = (string)Registry.GetValue(keyName, LowestEdgeOfTheHood_RegValueName, 0);
				height = 0.0;
				Double.TryParse(hoodHeightString, out height);
				LowestEdge_mm = height;

				string supString = (string)Registry.GetValue(keyName, SupplySystemRegValueName, "");
				BelviLixSystem supSystem = supplysystems.Where(item => item.Title == supString).FirstOrDefault();
				if (supSystem != null)
				{
					supplySystem = supSystem;
				}

				string extString = (string)Registry.GetValue(keyName, ExtractSystemRegValueName, "");
				BelviLixSystem extSystem = extractSystems.Where(item => item.Title == extString).FirstOrDefault();
				if (extSystem != null)
				{
					extractSystem = extSystem;
				}
			}
			catch (Exception ex)
			{
				//ignore could not read value from the registry
				Log.Error("Could not read values from registry.", ex);
			}
		}

	}
}

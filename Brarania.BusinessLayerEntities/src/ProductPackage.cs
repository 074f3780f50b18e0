/*
 * Holds a mixed list of QPDProduct items and derives a product code string from it. Lookups match
 * items by exact runtime type, so subclasses of Hood, Light, DeviceInfo and the other types are
 * not selected. GenerateProductKey needs exactly one hood. It joins the hood's trimmed code,
 * material letters, covered-side count and shape suffix, dimensions, and then per-airside
 * connection sizes and total airflows from the DeviceInfo items, storing the result in
 * ProductCode. The private helpers count covered sides, group and sort connection sizes, and sum
 * airflow for that code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IrtParams = Welvidor.IRTParams;

namespace Brarania.BusinessLayerEntities
{
	[Serializable]
	public class ProductPackage
	{
		/// <summary>
		/// Public and settable, so callers fill it directly; the constructor only makes sure it
		/// starts as an empty list.
		/// </summary>
		public List<QPDProduct> products { get; set; }
		string m_ProductCode;
		public string ProductCode
		{
			get
			{
				return m_ProductCode;
			}
			set
			{
				m_ProductCode = value;
			}
		}

		private const string HOOD_PRODUCT_CODE_AK = "AK";
		private const string HOOD_PRODUCT_CODE_AKT = "AKT";
		private const string HOOD_PRODUCT_CODE_EVAC_F = "EVAC-F";
		private const string HOOD_PRODUCT_CODE_EVAC_T = "EVAC-T";

		public ProductPackage()
		{
			products = new List<QPDProduct>();
		}
		public List<Hood> GetAllHoods()
		{
			return GetAllOf<Hood>(item => item.GetType() == typeof(Hood));
		}
		/// <summary>
		/// The type check runs before the cast, so the cast always yields a DeviceInfo.
		/// </summary>
		public List<DeviceInfo> GetAllDevicesOfAirside(eAirSide airside)
		{
			return GetAllOf<DeviceInfo>(item => item.GetType() == typeof(DeviceInfo) &&
												(item as DeviceInfo).Airside == airside);
		}
		public List<Light> GetAllLights()
		{
			return GetAllOf<Light>(item => item.GetType() == typeof(Light));
		}
		public List<DistributionBox> GetAllDistributionBoxes()
		{
			return GetAllOf<DistributionBox>(item => item.GetType() == typeof(DistributionBox));
		}
		public List<Obstacle> GetAllOtherParts()
		{
			return GetAllOf<Obstacle>(item => item.GetType() == typeof(Obstacle));
		}
		/// <summary>
		/// Assuming the lengths print as whole numbers: a single hood coded "AK" with Length 2000,
		/// Width 1000, Height 500, no extra length, and two supply devices with D=250 and no MDL
		/// totalling 300 l/s, yields "AK-2000x1000x500-2x250+300 l/s".
		/// </summary>
		public void GenerateProductKey()
		{
			StringBuilder productCodeSB = new StringBuilder();

			// Zero hoods or several hoods leave a fixed message in ProductCode instead of a code.
			if (CountNumberOfHoods() > 1 || CountNumberOfHoods() == 0)
			{
				ProductCode = "No hoods or multiple hoods -> no PCode";
				return;
			}

			Hood hood = GetAllHoods().ElementAt(0);

			// Keeps only the part before the first dash, or, for EVAC- codes, before the first
			// dash found from index 6. For example, "EVAC-F-R" becomes "EVAC-F" and "AK-R" becomes
			// "AK".
			string pCodeStrippedOfMaterialInfo = hood.ProductCode;
			int indexRightDash = hood.ProductCode.IndexOf('-');

			if (hood.ProductCode.ToUpper().StartsWith("EVAC-"))
			{
				indexRightDash = hood.ProductCode.IndexOf('-', 6);
			}
			if (indexRightDash > 0)
			{
				pCodeStrippedOfMaterialInfo = hood.ProductCode.Substring(0, indexRightDash);
			}
			// Removes the literal pieces "-L-left" and "-L-right" wherever they remain.
			pCodeStrippedOfMaterialInfo = pCodeStrippedOfMaterialInfo.Replace("-L-left", string.Empty);
			pCodeStrippedOfMaterialInfo = pCodeStrippedOfMaterialInfo.Replace("-L-right", string.Empty);

			// A code of exactly "EVAC-T" is kept, "EVAC-T-T" collapses to it, and any other code
			// loses every "-T" occurrence.
			if (pCodeStrippedOfMaterialInfo != HOOD_PRODUCT_CODE_EVAC_T)
			{
				if (pCodeStrippedOfMaterialInfo == "EVAC-T-T")
				{
					pCodeStrippedOfMaterialInfo = HOOD_PRODUCT_CODE_EVAC_T;
				}
				else
				{
					pCodeStrippedOfMaterialInfo = pCodeStrippedOfMaterialInfo.Replace("-T", string.Empty);
				}
			}
			productCodeSB.Append(pCodeStrippedOfMaterialInfo);

            // A full hood code of AK or AKT, compared ignoring case, skips the material letters,
            // the side count and the shape suffix.
            if (!hood.ProductCode.ToUpper().Equals(HOOD_PRODUCT_CODE_AK, StringComparison.CurrentCultureIgnoreCase)
                && !hood.ProductCode.ToUpper().Equals(HOOD_PRODUCT_CODE_AKT, StringComparison.CurrentCultureIgnoreCase))
			{
				
				// EVAC-F and EVAC-T hoods get two letters, for sides and then roof, each R when
				// its ID is "82"; the second letter is otherwise E. Other hoods get one letter: R
				// when MaterialID is "1", otherwise G.
				if (hood.ProductCode.ToUpper().StartsWith(HOOD_PRODUCT_CODE_EVAC_F, StringComparison.CurrentCultureIgnoreCase) || hood.ProductCode.ToUpper().StartsWith(HOOD_PRODUCT_CODE_EVAC_T, StringComparison.CurrentCultureIgnoreCase))
				{
					productCodeSB.Append("-");
					productCodeSB.Append(hood.hoodBuildInfo.MaterialForSidesID == "82" ? "R" : "G");
					productCodeSB.Append("-");
					productCodeSB.Append(hood.hoodBuildInfo.MaterialForRoofID == "82" ? "R" : "E");
				}
				else
				{
					productCodeSB.Append("-");
					productCodeSB.Append((hood.hoodBuildInfo.MaterialID == "1") ? "R" : "G");
				}

				// Side count, then shape suffix, where the first matching test wins: LH for
				// right-handed, LV for left-handed, T for T-shaped. Otherwise only Top, Bottom,
				// Left and Right are counted, so a count of 2 that includes Bottom adds H for
				// Right, V for Left, or nothing for Top.
				productCodeSB.Append("-" + CountNumberOfCoveredSides(hood));
				if (hood.IsRightHanded())
					productCodeSB.Append("LH");
				else if (hood.IsLeftHanded())
					productCodeSB.Append("LV");
				else if (hood.IsTShaped())
					productCodeSB.Append("T");
				else if (CountNumberOfCoveredSides(hood) == 2 && hood.hoodBuildInfo.Bottom.hasSide)
				{
					if (hood.hoodBuildInfo.RightSide.hasSide)
						productCodeSB.Append("H");
					if (hood.hoodBuildInfo.LeftSide.hasSide)
						productCodeSB.Append("V");
				}
			}

			productCodeSB.Append("-");
			// When a shaped hood has more than 0.001 mm of LengthExtra, the size reads
			// (LxW+EXTRAxREST). REST is Length minus WidthRight and WidthLeft for T shapes, minus
			// WidthRight for right-handed, and minus WidthLeft otherwise. For example,
			// right-handed 2000, 1000, 500 with WidthRight 800 gives (2000x1000+500x1200).
			if (hood.hoodBuildInfo.LengthExtra.GetValue(IrtParams.LengthUnits.mm) > 0.001m
				&& (hood.IsTShaped() || hood.IsRightHanded() || hood.IsLeftHanded()))
			{
				productCodeSB.Append("(");
				productCodeSB.Append(hood.hoodBuildInfo.Length.GetValue(IrtParams.LengthUnits.mm));
				productCodeSB.Append("x");
				productCodeSB.Append(hood.hoodBuildInfo.Width.GetValue(IrtParams.LengthUnits.mm));
				productCodeSB.Append("+");
				productCodeSB.Append(hood.hoodBuildInfo.LengthExtra.GetValue(IrtParams.LengthUnits.mm));
				productCodeSB.Append("x");
                if (hood.IsTShaped())
                {
                    productCodeSB.Append(hood.hoodBuildInfo.Length.GetValue(IrtParams.LengthUnits.mm) - hood.hoodBuildInfo.WidthRight.GetValue(IrtParams.LengthUnits.mm) - hood.hoodBuildInfo.WidthLeft.GetValue(IrtParams.LengthUnits.mm));
                }
                else if (hood.IsRightHanded())
                {
                    productCodeSB.Append(hood.hoodBuildInfo.Length.GetValue(IrtParams.LengthUnits.mm) - hood.hoodBuildInfo.WidthRight.GetValue(IrtParams.LengthUnits.mm));
                }
                else
                {
                    productCodeSB.Append(hood.hoodBuildInfo.Length.GetValue(IrtParams.LengthUnits.mm) - hood.hoodBuildInfo.WidthLeft.GetValue(IrtParams.LengthUnits.mm));
                }
				productCodeSB.Append(")");
			}
			else
			{
				productCodeSB.Append(hood.hoodBuildInfo.Length.GetValue(IrtParams.LengthUnits.mm));
				productCodeSB.Append("x");
				productCodeSB.Append(hood.hoodBuildInfo.Width.GetValue(IrtParams.LengthUnits.mm));
			}
			// Height always follows, and EVAC- codes then add -JacketHeight.
			productCodeSB.Append("x");
			productCodeSB.Append(hood.hoodBuildInfo.Height.GetValue(IrtParams.LengthUnits.mm));

			if (hood.ProductCode.ToUpper().StartsWith("EVAC-"))
			{
				productCodeSB.Append("-");
				productCodeSB.Append(hood.hoodBuildInfo.JacketHeight.GetValue(IrtParams.LengthUnits.mm));
			}

			// Only Supply and Extract devices count. Their groups appear as -COUNTxSIZE, supply
			// before extract, each list sorted by SortConnectionSizes. Totals follow as +SUPPLY
			// l/s and then -EXTRACT l/s.
			if (CountNumberOfAllDevices() > 0)
			{
				if (CountNumberOfDevicesOfAirside(eAirSide.Supply) > 0)
				{
					List<KeyValuePair<String, int>> supplyConnectionSizes = GetConnectionSizes(eAirSide.Supply).ToList();
					supplyConnectionSizes.Sort(SortConnectionSizes());

					foreach (var connSizePair in supplyConnectionSizes)
					{
						productCodeSB.Append("-");
						productCodeSB.Append(connSizePair.Value);
						productCodeSB.Append("x");
						productCodeSB.Append(connSizePair.Key);
					}
				}
				if (CountNumberOfDevicesOfAirside(eAirSide.Extract) > 0)
				{
					List<KeyValuePair<String, int>> extractConnectionSizes = GetConnectionSizes(eAirSide.Extract).ToList();
					extractConnectionSizes.Sort(SortConnectionSizes());

					foreach (var connSizePair in extractConnectionSizes)
					{
						productCodeSB.Append("-");
						productCodeSB.Append(connSizePair.Value);
						productCodeSB.Append("x");
						productCodeSB.Append(connSizePair.Key);
					}
				}

				if (CountNumberOfDevicesOfAirside(eAirSide.Supply) > 0)
				{
					productCodeSB.Append("+");
					productCodeSB.Append(CalculateTotalAirflow(eAirSide.Supply));
					productCodeSB.Append(" l/s");
				}
				if (CountNumberOfDevicesOfAirside(eAirSide.Extract) > 0)
				{
					productCodeSB.Append("-");
					productCodeSB.Append(CalculateTotalAirflow(eAirSide.Extract));
					productCodeSB.Append(" l/s");
				}
			}

			ProductCode = productCodeSB.ToString();
		}

        /// <summary>
        /// Orders keys made by GetConnectionSizes. Plain integers sort numerically ahead of every
        /// other key, and "(BxH)" keys sort by B, then H. For example, "315", "(500x300)", "200",
        /// "(400x600)" sort to 200, 315, (400x600), (500x300).
        /// </summary>
        private static Comparison<KeyValuePair<String, int>> SortConnectionSizes()
        {
            return (x, y) =>
            {
                var diameterX = 0;
                var diameterY = 0;
                var widthX = 0;
                var heightX = 0;
                var widthY = 0;
                var heightY = 0;
                var xUpper = x.Key.ToUpper();
                var yUpper = y.Key.ToUpper();
                string B1String = String.Empty; string H1String = String.Empty;
                string B2String = String.Empty; string H2String = String.Empty;
                if (xUpper.Contains("X"))
                {
                    // Starting the substring at index 1 skips the opening parenthesis, and the
                    // last trim drops the closing one, so "(500X300)" yields 500 and 300.
                    B1String = xUpper.Substring(1, xUpper.IndexOf("X", StringComparison.InvariantCulture) - 1);
                    H1String = xUpper.Substring(xUpper.IndexOf("X", StringComparison.InvariantCulture) + 1);
                    H1String = H1String.Substring(0, H1String.Length - 1);
                }
                if (yUpper.Contains("X"))
                {
                    B2String = yUpper.Substring(1, yUpper.IndexOf("X", StringComparison.InvariantCulture) - 1);
                    H2String = yUpper.Substring(yUpper.IndexOf("X", StringComparison.InvariantCulture) + 1);
                    H2String = H2String.Substring(0, H2String.Length - 1);
                }

                // TryParse leaves 0 on failure, so 0 marks a key not of that form. A key such as
                // "250.5" parses as neither form and compares equal to any other non-integer key.
                Int32.TryParse(x.Key, out diameterX);
                Int32.TryParse(y.Key, out diameterY);
                Int32.TryParse(B1String, out widthX);
                Int32.TryParse(H1String, out heightX);
                Int32.TryParse(B2String, out widthY);
                Int32.TryParse(H2String, out heightY);

                if (diameterX != 0 && diameterY != 0)
                {
                    return diameterX.CompareTo(diameterY);
                }
                else if (diameterX != 0)
                {
                    return -1;
                }
                else if (diameterY != 0)
                {
                    return 1;
                }
                else if (widthX != 0 && heightX != 0 && widthY != 0 && heightY != 0)
                {
                    if (widthX < widthY)
                    {
                        return -1;
                    }
                    else if (widthX > widthY)
                    {
                        return 1;
                    }
                    else
                    {
                        return heightX.CompareTo(heightY);
                    }
                }
                else
                {
                    return 0;
                }
            };
        }

        /// <summary>
        /// Top, Bottom, Left and Right always count. The left horizontal and vertical covers count
        /// only for left-handed or T-shaped hoods, and the right ones only for right-handed or
        /// T-shaped hoods.
        /// </summary>
        int CountNumberOfCoveredSides(Hood hood)
		{
			int retVal = 0;
			if (hood.hoodBuildInfo.Top.hasSide)
				retVal++;
			if (hood.hoodBuildInfo.Bottom.hasSide)
				retVal++;
			if (hood.hoodBuildInfo.LeftSide.hasSide)
				retVal++;
			if (hood.hoodBuildInfo.RightSide.hasSide)
				retVal++;

			if (hood.hoodBuildInfo.LeftHorizontalSide.hasSide)
			{
				if (hood.IsLeftHanded() || hood.IsTShaped())
				{
					retVal++;
				}
			}
			if (hood.hoodBuildInfo.RightHorizontalSide.hasSide)
			{
				if (hood.IsRightHanded() || hood.IsTShaped())
				{
					retVal++;
				}
			}
			if (hood.hoodBuildInfo.LeftVerticalSide.hasSide)
			{
				if (hood.IsLeftHanded() || hood.IsTShaped())
				{
					retVal++;
				}
			}
			if (hood.hoodBuildInfo.RightVerticalSide.hasSide)
			{
				if (hood.IsRightHanded() || hood.IsTShaped())
				{
					retVal++;
				}
			}
			return retVal;
		}

		/// <summary>
		/// Maps each connection size to a device count for one airside. A D entry counts MDL
		/// devices, and a missing, unparsable or non-positive MDL counts as 1. A rectangular device
		/// with both H and B adds 1 under "(BxH)", so a device that also has D is counted under
		/// both keys. For example, D=250 without MDL plus D=250 with MDL=3 gives "250" → 4.
		/// </summary>
		Dictionary<string, int> GetConnectionSizes(eAirSide airside)
		{
			Dictionary<string, int> dict = new Dictionary<string, int>();
			foreach (DeviceInfo dev in GetAllDevicesOfAirside(airside))
			{
				Dictionary<string, string> qpdDic = dev.GenerateQpdParamsDic();
				string value = "0.0";
				if (qpdDic.TryGetValue("D", out value))
				{
					//Number of device for same connection size
					int numberOfDevice = 1;
					string multiplier = string.Empty;
					if (qpdDic.TryGetValue("MDL", out multiplier))
					{
						Int32.TryParse(multiplier, out numberOfDevice);
						if (numberOfDevice <= 0)
							numberOfDevice = 1;
					}
					if (dict.ContainsKey(value))
					{
						dict[value] = dict[value] + numberOfDevice;
					}
					else
					{
						dict.Add(value, numberOfDevice);
					}
				}
				//When the product is rectanglular gets B(Width) and H(Height) parameters
				if (dev.IsRectangleProduct())
				{
					if (qpdDic.TryGetValue("H", out string H) && qpdDic.TryGetValue("B", out string B))
					{
						value = "(" + B + "x" + H + ")";
						int numberOfDevice = 1;
						if (dict.ContainsKey(value))
						{
							dict[value] = dict[value] + numberOfDevice;
						}
						else
						{
							dict.Add(value, numberOfDevice);
						}
					}
				}
			}
			return dict;
		}
		
		/// <summary>
		/// Sums each device's required airflow converted to l/s; no devices give 0.
		/// </summary>
		decimal CalculateTotalAirflow(eAirSide airside)
		{
			var devs = GetAllDevicesOfAirside(airside);
			decimal totalAirFlow = 0M;
			devs.ForEach(dev => totalAirFlow += dev.UserGivenReqAirFlow.GetValue(IrtParams.AirFlowUnits.l_s));
			return totalAirFlow;
		}

		int CountNumberOfAllDevices()
		{
			return CountNumberOfDevicesOfAirside(eAirSide.Supply) + CountNumberOfDevicesOfAirside(eAirSide.Extract);
		}

		int CountNumberOfDevicesOfAirside(eAirSide airside)
		{
			Func<QPDProduct, bool> findPredicate = p => p.GetType() == typeof(DeviceInfo) && ((DeviceInfo)p).Airside == airside;
			return CountNumber(findPredicate);
		}
		
		int CountNumberOfLights()
		{
			Func<QPDProduct, bool> findPredicate = p => p.GetType() == typeof(Light);
			return CountNumber(findPredicate);
		}

		int CountNumberOfHoods()
		{
			Func<QPDProduct, bool> findPredicate = p => p.GetType() == typeof(Hood);
			return CountNumber(findPredicate);
		}



		int CountNumber(Func<QPDProduct, bool> findPredicate)
		{
			return products.Count(findPredicate);
		}

		/// <summary>
		/// FindAll keeps only the items passing the caller's exact-type predicate, so the
		/// Cast&lt;T&gt; in the methods above receives only items of type T.
		/// </summary>
		List<T> GetAllOf<T>(Predicate<QPDProduct> findPred)
		{
			return products.FindAll(findPred).Cast<T>().ToList();
		}
	}
}

/*
 * Holds a hood's build description: seven lengths, eight side covers, four hole slots and three
 * material IDs. Initialize gives every member a fresh default, marks every cover as present and
 * sets each material ID to its constant. It runs from the constructor and again before
 * data-contract deserialization, so members missing from a stream keep those defaults. The
 * material setters turn null back into the same defaults. The hole methods treat the four Hole
 * properties as slots filled in order.
 */
using System;
using System.Runtime.Serialization;
using Welvidor.IRTParams;

namespace Brarania.BusinessLayerEntities
{
	[Serializable]
	[DataContract]
	public class HoodBuildInfo
	{
		#region Constants
		/// <summary>
		/// Default material IDs, restored by Initialize and by the setters on null. ProductPackage
		/// compares these IDs as strings against "1" and "82".
		/// </summary>
		private const string RUST_PROOF_STEEL_ID = "1";
		private const string MATERIALFORSIDES_RUST_PROOF_STEEL_ID = "82";
		private const string MATERIALFORROOF_ALUMINUM_ID = "69";
		#endregion

		#region Data members
		[DataMember]
		public Length Height { get; set; }
		[DataMember]
		public Length Length { get; set; }
		[DataMember]
		public Length LengthExtra { get; set; }
		[DataMember]
		public Length Width { get; set; }
		[DataMember]
		public Length WidthRight { get; set; }
		[DataMember]
		public Length WidthLeft { get; set; }
		[DataMember]
		public Length JacketHeight { get; set; }
		[DataMember]
		public Cover LeftSide { get; set; } //sol yan
		[DataMember]
		public Cover Top { get; set; } //üst
		[DataMember]
		public Cover Bottom { get; set; } //alt
		[DataMember]
		public Cover RightSide { get; set; } //sað yan
		[DataMember]
		public Cover RightHorizontalSide { get; set; } //sað yatay
		[DataMember]
		public Cover RightVerticalSide { get; set; } //sað dikey
		[DataMember]
		public Cover LeftHorizontalSide { get; set; } //sol yatay
		[DataMember]
		public Cover LeftVerticalSide { get; set; } //sol dikey
		[DataMember]
		public Hole Hole1 { get; set; }
		[DataMember]
		public Hole Hole2 { get; set; }
		[DataMember]
		public Hole Hole3 { get; set; }
		[DataMember]
		public Hole Hole4 { get; set; }
		/// <summary>
		/// These backing fields are serialized directly, so deserialization bypasses the
		/// null-to-default setters below.
		/// </summary>
		[DataMember]
		private string mMaterialID; //1 - rust proof steel

		[DataMember]
		private string mMaterialForSidesID; //materialforsides
		[DataMember]
		private string mMaterialForRoofID; //materialforroof
		#endregion

		#region Ctor

		public HoodBuildInfo()
		{
			Initialize();
		}

		private void Initialize()
		{
			Height = new Length();
			Length = new Length();
			LengthExtra = new Length();
			Width = new Length();
			WidthRight = new Length();
			WidthLeft = new Length();
			JacketHeight = new Length();

			LeftSide = new Cover {hasSide = true};
			RightSide = new Cover {hasSide = true};
			LeftHorizontalSide = new Cover {hasSide = true};
			RightHorizontalSide = new Cover {hasSide = true};
			LeftVerticalSide = new Cover {hasSide = true};
			RightVerticalSide = new Cover {hasSide = true};
			Top = new Cover {hasSide = true};
			Bottom = new Cover {hasSide = true};

			Hole1 = new Hole();
			Hole2 = new Hole();
			Hole3 = new Hole();
			Hole4 = new Hole();
			mMaterialID = RUST_PROOF_STEEL_ID;
			mMaterialForSidesID = MATERIALFORSIDES_RUST_PROOF_STEEL_ID;
			mMaterialForRoofID = MATERIALFORROOF_ALUMINUM_ID;
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Assigning null restores the default ID instead of storing null; the two setters below
		/// follow the same rule.
		/// </summary>
		public string MaterialID
		{
			get
			{
				return mMaterialID;
			}
			set
			{
				if(value == null)
				{
					mMaterialID = RUST_PROOF_STEEL_ID;
				}
				else
				{
					mMaterialID = value;
				}
			}
		}

		public string MaterialForSidesID
		{
			get
			{
				return mMaterialForSidesID;
			}
			set
			{
				if (value == null)
				{
					mMaterialForSidesID = MATERIALFORSIDES_RUST_PROOF_STEEL_ID;
				}
				else
				{
					mMaterialForSidesID = value;
				}
			}
		}
		
		public string MaterialForRoofID
		{
			get
			{
				return mMaterialForRoofID;
			}
			set
			{
				if (value == null)
				{
					mMaterialForRoofID = MATERIALFORROOF_ALUMINUM_ID;
				}
				else
				{
					mMaterialForRoofID = value;
				}
			}
		}

		/// <summary>
		/// Checks all four slots independently, so a gap left by assigning a Hole property directly
		/// does not stop the count.
		/// </summary>
		public int CountHoles()
		{
			int holeCount = 0;
			if (Hole1.IsValid())
			{
				holeCount++;
			}
			if (Hole2.IsValid())
			{
				holeCount++;
			}
			if (Hole3.IsValid())
			{
				holeCount++;
			}
			if (Hole4.IsValid())
			{
				holeCount++;
			}
			return holeCount;
		}

		/// <summary>
		/// A valid hole with Diameter under 0.01 counts as rectangular; for example, valid holes
		/// with diameters 0, 150 and 0 give 2.
		/// </summary>
		public int CountRectangleHoles()
		{
			int holeRectangleCount = 0;
			if (Hole1.IsValid() && Hole1.Diameter < 0.01)
			{
				holeRectangleCount++;
			}
			if (Hole2.IsValid() && Hole2.Diameter < 0.01)
			{
				holeRectangleCount++;
			}
			if (Hole3.IsValid() && Hole3.Diameter < 0.01)
			{
				holeRectangleCount++;
			}
			if (Hole4.IsValid() && Hole4.Diameter < 0.01)
			{
				holeRectangleCount++;
			}
			return holeRectangleCount;
		}

		/// <summary>
		/// Stores the hole in the first slot whose current Hole is not valid; when all four are
		/// valid, the call returns without storing it.
		/// </summary>
		public void AddHole(Hole hole)
		{
			if (!Hole1.IsValid())
			{
				Hole1 = hole;
				return;
			}
			if (!Hole2.IsValid())
			{
				Hole2 = hole;
				return;
			}
			if (!Hole3.IsValid())
			{
				Hole3 = hole;
				return;
			}
			if (!Hole4.IsValid())
			{
				Hole4 = hole;
				return;
			}
		}
		#endregion

		#region Private methods
		
		/// <summary>
		/// DataContractSerializer does not run the constructor, so this sets the defaults before
		/// the members from the stream are assigned.
		/// </summary>
		[OnDeserializing]
		void OnDeserializingMethod(StreamingContext context)
		{
            Initialize();
		}
		#endregion
	}
}

/*
 * Lets the user size an obstacle and place it in the drawing. The obstacle templates are loaded
 * once from OtherPartService. Placing copies Dim1 to Dim3 into the template whose geometry matches
 * the selection, then exports it through the service together with OldDeviceHandle. While a handle
 * is set, the button reads Update and the cancel buttons show; placing or cancelling clears the
 * handle.
 */
using System;
using Brarania.BusinessLayerEntities;
using Brarania.BusinessLayerLogic;
using Welvidor.GlobalEntities;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Brarania.Application.ViewModels
{
	public class OtherPartViewModel : ViewmodelBase
	{
		OtherPartService serv;
		List<Obstacle> obstacles { get; set; }
		/// <summary>
		/// -1 serves as an unset value that differs from the geometries offered, so the
		/// constructor's assignment of Box passes the inequality check and raises the label
		/// notifications; Geometries leaves it out.
		/// </summary>
		eGeometryType geometry = (eGeometryType)(-1);
		string oldDeviceHandle;
		int dim1;
		int dim2;
		int dim3;

		public OtherPartViewModel()
		{
			IErrorHandler eh = new ErrorHandler();
			serv = new OtherPartService(eh);
			PlaceOtherPartInCADCommand = new RelayCommand(PlaceOtherPartInCAD, CanExecutePlaceOtherPartInCADCommand);
			CancelUpdateCommand = new RelayCommand(CancelUpdate);
			obstacles = serv.GetAllOtherParts();

			Geometry = eGeometryType.Box;

			Dim1Text = "Height";
			Dim3Text = "Length";
		}

		public Visibility CancelButtonsVisibility
		{
			get
			{
				if (string.IsNullOrEmpty(OldDeviceHandle))
					return Visibility.Collapsed;
				else
					return Visibility.Visible;
			}
			private set { }
		}
		public string Logo
		{
			get
			{
				return InstallationInfo.GetInstance().GetInstallationDirectory() + "\\Resources\\brarania_logo.png";
			}
		}

		public void CancelUpdate(object parameter)
		{
			OldDeviceHandle = null;
		}

		public ICommand PlaceOtherPartInCADCommand { get; internal set; }
		public ICommand CancelUpdateCommand { get; internal set; }

		public string OldDeviceHandle
		{
			get { return oldDeviceHandle; }
			// Always refreshes ButtonText and CancelButtonsVisibility, since both are derived from
			// this handle.
			set
			{
				oldDeviceHandle = value;
				OnPropertyChanged("ButtonText");
				OnPropertyChanged("CancelButtonsVisibility");
			}
		}

		public string ButtonText
		{
			get
			{
				if (string.IsNullOrEmpty(OldDeviceHandle))
					return "Export";
				else
					return "Update";
			}
			private set { }
		}

		public int Dim1
		{
			get { return dim1; }
			set
			{
				dim1 = value;
				OnPropertyChanged("Dim1");
			}
		}
		public int Dim2
		{
			get { return dim2; }
			set
			{
				dim2 = value;
				OnPropertyChanged("Dim2");
			}
		}
		public int Dim3
		{
			get { return dim3; }
			set
			{
				dim3 = value;
				OnPropertyChanged("Dim3");
			}
		}

		public string Dim1Text { get; private set; }
		public string Dim2Text
		{
			get
			{
				// For any geometry other than Box, the second dimension is labelled as a
				// diameter and the third is hidden.
				if (Geometry == eGeometryType.Box)
					return "Width";
				else
					return "Diameter";
			}
			private set { }
		}
		public string Dim3Text { get; private set; }
		public Visibility Dim3Visibility
		{
			get
			{
				if (Geometry == eGeometryType.Box)
					return Visibility.Visible;
				else
					return Visibility.Collapsed;
			}
			private set { }
		}

		public eGeometryType Geometry
		{
			get { return geometry; }
			set
			{
				if (geometry != value)
				{
					geometry = value;
					OnPropertyChanged("Geometry");
					OnPropertyChanged("Dim2Text");
					OnPropertyChanged("Dim3Visibility");
				}
			}
		}
		public Array Geometries
		{
			get
			{
				// Builds the selectable list from every enum value except the -1 unset value.
				Array geosEnum = Enum.GetValues(typeof(eGeometryType));
				List<object> geos = new List<object>();
				foreach (eGeometryType geo in geosEnum)
				{
					if (geo != (eGeometryType)(-1))
						geos.Add(geo);
				}
				return geos.ToArray();
			}
		}

		public override void DrawPicture()
		{

		}

		public void PlaceOtherPartInCAD(object parameter)
		{
			// The first template with the matching geometry is changed in place, so it keeps the
			// last dimensions used. Dim3 is copied even when it is hidden. If no template matches,
			// nothing is exported and the handle is kept.
			Obstacle obstacle = obstacles.Find((Obstacle template) => template.GeometryType == Geometry);
			if (obstacle != null)
			{
				obstacle.dim1 = Dim1;
				obstacle.dim2 = Dim2;
				obstacle.dim3 = Dim3;

				// The handle is passed as it stands and then cleared, so the next placement starts
				// in Export mode.
				serv.QpdServiceImpl.ExportQpdProductToAutocad(obstacle, new BraraniaSerializer<Obstacle>(), OldDeviceHandle);

				OldDeviceHandle = null;
			}
		}

		private bool CanExecutePlaceOtherPartInCADCommand(object parameter)
		{
			return true;
		}
	}
}

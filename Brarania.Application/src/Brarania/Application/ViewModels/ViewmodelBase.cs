/*
 * Shared base for the view models. It raises property-change notifications, gives the hood image
 * path, fills Image lazily through the subclass's DrawPicture, and gives each instance its own
 * error handler.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media.Imaging;
using Brarania.BusinessLayerEntities;
using Welvidor.GlobalEntities;

namespace Brarania.Application.ViewModels
{
	public abstract class ViewmodelBase : INotifyPropertyChanged
	{
		protected BitmapImage m_Image = null;
		public abstract void DrawPicture();

		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(string propertyName)
		{
			// Copying the handler first means an unsubscribe between the check and the call cannot
			// lead to a null invocation.
			var handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		public string HoodImage
		{
			get
			{
				return InstallationInfo.GetInstance().GetInstallationDirectory() + "\\Resources\\hood_img.jpg";
			}
		}

		protected void CopyStreamToImage()
		{

		}
		protected static object locker = new object();
		public BitmapImage Image
		{
			get
			{
				// DrawPicture is expected to set m_Image; while m_Image stays null, every read
				// calls DrawPicture again.
				if (this.m_Image == null)
				{
					this.DrawPicture();
				}
				return this.m_Image;
			}
			set
			{
				if (this.m_Image != value)
				{
					this.m_Image = value;
					this.OnPropertyChanged("Image");
				}
			}
		}

		public IErrorHandler m_ErrorHandler = new ErrorHandler();

		protected ViewmodelBase()
		{
		}
	}
}

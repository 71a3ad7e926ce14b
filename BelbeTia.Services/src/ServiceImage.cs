/*
 * Cuts one state of a service's tab picture out of a vertical strip. The picture is the service's
 * service_tab.png, and its local path comes from Service.GetFilePath. The chosen band is drawn
 * onto a new bitmap of ImageWidth by ImageHeight. Load and draw errors are logged, not thrown.
 */
using System;
using BelbeTia.Core.Diagnostics;

namespace BelbeTia.Services
{
	#region ServiceImage

	//---------------------------------------------------------
	// ServiceImage
	//---------------------------------------------------------
	//
	public class ServiceImage
	{
		#region Enums

		/// <summary>
		/// Each view is one 80×40 band of the strip: Normal at y 0, Disabled at y 40 and Hover at y
		/// 80.
		/// </summary>
		public enum ServiceImageView
		{
			Normal		= 0,
			Disabled	= 1,
			Hover		= 2
		}

		#endregion

		#region Constants

		public static int	ImageWidth		= 80;
		public static int	ImageHeight		= 40;
		public static string FileName		= "service_tab.png";

		#endregion

		#region Methods

		public static System.Drawing.Image LoadImage(Service service, ServiceImageView view)
		{
			if(service == null)
				return null;

			// GetFilePath gives null for a service without a server ID, or while the file is not
			// downloaded, so the path overload then returns null.
			return LoadImage(service.GetFilePath(FileName), view);
		}

		public static System.Drawing.Image LoadImage(string path, ServiceImageView view)
		{
			if(string.IsNullOrEmpty(path))
				return null;

			// Init
			System.Drawing.Rectangle	source;
			System.Drawing.Image		newImage	= null;
			System.Drawing.Image		oldImage	= null;
			
			// Our local images
			System.Drawing.Rectangle	dest		= new System.Drawing.Rectangle(0, 0, ImageWidth, ImageHeight);

			// Determine which source rectangle
			if(view == ServiceImageView.Disabled)
				source = new System.Drawing.Rectangle(0, 40, 80, 40);
			else if(view == ServiceImageView.Hover)
				source = new System.Drawing.Rectangle(0, 80, 80, 40);
			else
				source = new System.Drawing.Rectangle(0, 0, 80, 40);

			// Get portion of image needed for the state
			// (This explains the try-finally; we need to catch any image errors, since this image comes from the service file
			try
			{
				oldImage = System.Drawing.Image.FromFile(path, true);
				if(oldImage == null)
					return null;

				newImage = new System.Drawing.Bitmap(ImageWidth, ImageHeight);

				using(System.Drawing.Graphics imageGraphics = System.Drawing.Graphics.FromImage(newImage))
					imageGraphics.DrawImage(oldImage, dest, source, System.Drawing.GraphicsUnit.Pixel);
			}
			catch(Exception e)
			{
				Log.Warning("Problem encountered loading service image", e);
			}
			finally
			{
				// The source picture is disposed on every path, including errors; only the new
				// bitmap goes back to the caller.
				if(oldImage != null)
					oldImage.Dispose();
			}

			// Set new image
			return newImage;
		}

		#endregion
	}

	//---------------------------------------------------------
	#endregion
}

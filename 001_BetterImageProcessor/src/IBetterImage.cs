using System;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Security.Cryptography;
using System.Web;
using System.Web.Caching;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace BetterImageProcessor
{
	/// <summary>
	/// Description of IBetterImage.
	/// </summary>
	public interface IBetterImage
	{
		/// <summary>
		/// The max with to resize the image to
		/// </summary>
		int MaxWidth { get; set; }
		
		/// <summary>
		/// The max height to resize the image to
		/// </summary>
		int MaxHeight { get; set; }
		
		/// <summary>
		/// The quality used when resizing the image
		/// </summary>
		ResizeQuality ResizingQuality {get;set;}

		/// <summary>
		/// Specifies what kind of compression to use for the export image, from 0-100, 0 meaning
		/// more compression, 100 meaning better quality 
		/// </summary>
		long OutputQuality {get;set;}
		
		/// <summary>
		/// Transforms the channels of the export image so the colors are mixed, creating a grayscale image
		/// </summary>
		bool Grayscale {get;set;}
		
		/// <summary>
		/// Mixes the channels in such a way so the hue is turned around creating a 'negative' effect
		/// </summary>
		bool Negative {get;set;}
		
		/// <summary>
		/// Applies a sepia effect but mixing colourchannels and then paint the image using a sepia
		/// ramp
		/// </summary>
		bool Sepia {get;set;}
		
		/// <summary>
		/// Reduces the colors of an image
		/// </summary>
		bool Quantize {get;set;}
		
		/// <summary>
		/// The amount of brightness to apply to the image. Can be from -1 to 1 where negative means
		/// more dark, positive means more light and 0 means no change 
		/// </summary>
		float Brightness {get;set;}
		
		/// <summary>
		/// The amount of contrast to apply to the image. Can be from -1 to 1 where negative means
		/// less contrast, positive means more contrast and 0 means no change 
		/// </summary>
		float Contrast {get;set;}

		/// <summary>
		/// Does the output image cache output image on disk 
		/// </summary>
		bool CacheOutput {get;set;}
		
		///<summary>
		///Returns the (relative) URL of the image that the control serves from (or tries to
		/// get the imagedata from)
		///</summary>
		string ImageUrl {get;set;}
		
		/// <summary>
		/// Specifies the target filename to save the image under.
		/// The user must have the appropriate rights to manipulate the target filename and
		/// the directory it's supposed to be saved under.
		/// </summary>
		string SaveName {get;set;}
		
		/// <summary>
		/// String that'll be written that will contain the copyright of the image it's put on
		/// </summary>
		string Copyright {get;set;}
		
		/// <summary>
		/// The Fontsize of the copyright sting
		/// </summary>
		int CopyrightSize {get;set;}

		/// <summary>
		/// Specifies if the security feature of naming the src in a way other than the actual one should be utilized
		/// </summary>
		bool EncryptSrc {get;set;}
		
		/// <summary>
		/// Disables right-clicking as a means to get the picture.
		/// </summary>
		bool DisableRightClick {get;set;}
		
		/// <summary>
		/// Disables direct linking of the control serving urls.
		/// May help against some direct linking (to prevent HotLinking)
		/// but not 100%.
		/// </summary>
		bool LeechProtect {get;set;}

		/// <summary>
		/// The ClientID of the control to save
		/// </summary>
		string ClientID {get;}

		/// <summary>
		/// A string of the parameters used to generate the current instance of the control
		/// </summary>
		string Params {get;}
	}
}

/*
 * Provides three ASP.NET server controls. BetterImage and BetterImageButton keep image-processing
 * settings in ViewState. At render time they turn any non-default settings into a query string and
 * point ImageUrl at BetterImageProcessor.ashx. That URL carries the source path (URL-encoded or
 * passed through Shared.Encrypt), the settings and the output of Shared.ComputeHashForQuery; the
 * base control then writes the tag. The two image controls share the same property and render code
 * and differ only in base class. ImageLink is a HyperLink whose onclick calls a client-side
 * openImage function, and it adds one script tag per page requesting the same handler with js=bil.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls.WebParts;

using System.Text;
using System.Security.Cryptography;

#region BetterImage Control

namespace BetterImageProcessor
{
/// <summary>
/// Creates a System.Web.UI.WebControls.Image control with additional properties to process images.
/// </summary>
	[ToolboxBitmap(typeof(System.Web.UI.WebControls.Image)), DefaultProperty("ImageUrl"), ToolboxData("<{0}:BetterImage runat=\"server\"></{0}:BetterImage>"), Designer(typeof(IBetterImageDesigner))]
	public class BetterImage : System.Web.UI.WebControls.Image, IBetterImage
	{
        #region Properties

		/// <summary>
		/// Stored in ViewState, which holds only values that were set, so a missing entry reads as
		/// 0. Only values above 0 add &amp;w= to Params. The setter accepts negative values, and
		/// Params treats them like 0.
		/// </summary>
		[Category("Behavior"), DefaultValue(0), Bindable(true), Description("The maximum width of the image.")]
		public virtual int MaxWidth
		{
			get 
			{
				object i = this.ViewState["MaxWidth"];
				return i == null ? 0 : (int)i;
			}

			set
			{
				this.ViewState["MaxWidth"] = value;
			}
		}
		
		/// <summary>
		/// Same pattern as MaxWidth: unset reads as 0, and only values above 0 add &amp;h= to the
		/// query.
		/// </summary>
		[Category("Behavior"), DefaultValue(0), Bindable(true), Description("The maximum height of the image.")]
		public virtual int MaxHeight
		{
			get 
			{
				object i = this.ViewState["MaxHeight"];
				return i == null ? 0 : (int)i;
			}

			set
			{
				this.ViewState["MaxHeight"] = value;
			}
		}
		
		/// <summary>
		/// Unset reads as Medium, which Params treats as the default and omits. Any other value is
		/// written as its integer enum value under rq.
		/// </summary>
		[Category("Behavior"), DefaultValue(ResizeQuality.Medium), Bindable(true), Description("The quality of the image.")]
		public virtual ResizeQuality ResizingQuality
		{
			get 
			{
				object i = this.ViewState["ResizingQuality"];
				return i == null ? ResizeQuality.Medium : (ResizeQuality)i;
			}

			set
			{
				this.ViewState["ResizingQuality"] = value;
			}
		}

		/// <summary>
		/// Accepts 0 to 100 inclusive and throws outside that range. The setter stores a long,
		/// which is what the getter's unboxing cast expects. Unset reads as 75, the value Params
		/// leaves out.
		/// </summary>
		[Category("Behavior"), DefaultValue(75L), Bindable(true), Description("The output quality of the image. Works on jpeg images only!")]
		public virtual long OutputQuality
		{
			get
			{
				object i = this.ViewState["OutputQuality"];
				return i == null ? 75L : (long)i;
			}

			set
			{
				if(value < 0 || value > 100)
					throw new ArgumentOutOfRangeException("OutputQuality value is out of range");
				this.ViewState["OutputQuality"] = value;
			}
		}

		/// <summary>
		/// Boolean settings on this control share one pattern: a missing ViewState entry reads as
		/// false. A true value appends its key with the text True, as bool.ToString produces it.
		/// </summary>
		[Category("Behavior"), DefaultValue(false), Bindable(true), Description("Whether or not you would like the image grayscaled.")]
		public virtual bool Grayscale
		{
			get
			{
				object b = this.ViewState["Grayscale"];
				return (b != null && (bool)b);
			}

			set
			{
				this.ViewState["Grayscale"] = value;
			}
		}

		[Category("Behavior"), DefaultValue(false), Bindable(true), Description("Whether or not you would like a negative of the image.")]
		public virtual bool Negative
		{
			get
			{
				object b = this.ViewState["Negative"];
				return (b != null && (bool)b);
			}

			set
			{
				this.ViewState["Negative"] = value;
			}
		}

		[Category("Behavior"), DefaultValue(false), Bindable(true), Description("Whether or not you would like to turn your image into sepia.")]
		public virtual bool Sepia
		{
			get
			{
				object b = this.ViewState["Sepia"];
				return (b != null && (bool)b);
			}

			set
			{
				this.ViewState["Sepia"] = value;
			}
		}

		[Category("Behavior"), DefaultValue(false), Bindable(true), Description("Whether or not you would like to quantize your GIF images. It greatly enhances the quality at the cost of processingtime.")]
		public virtual bool Quantize
		{
			get
			{
				object b = this.ViewState["Quantize"];
				return (b != null && (bool)b);
			}

			set
			{
				this.ViewState["Quantize"] = value;
			}
		}

		/// <summary>
		/// Range is -1 to 1 inclusive, and unset reads as 0. Non-zero values go into the query as
		/// b, formatted by float.ToString, which follows the current culture.
		/// </summary>
		[Category("Behavior"), DefaultValue(0), Bindable(true), Description("Adjust the brightness of your image. Choose a value between -1 and 1 where 0 is default.")]
		public virtual float Brightness
		{
			get
			{
				object b = this.ViewState["Brightness"];
				return b == null ? 0 : (float)b;
			}

			set
			{
				if(value < -1 || value > 1)
					throw new ArgumentOutOfRangeException("Brightness value is out of range");
				this.ViewState["Brightness"] = value;
			}
		}

		/// <summary>
		/// Range is 0 to 3 inclusive, and unset reads as 1. Only values other than 1 are sent, as
		/// c.
		/// </summary>
		[Category("Behavior"), DefaultValue(1), Bindable(true), Description("Adjust the contrast of your image. Choose a value between 0 and 3 where 1 is default.")]
		public virtual float Contrast
		{
			get
			{
				
				object b = this.ViewState["Contrast"];
				return b == null ? 1 : (float)b;
			}

			set
			{
				if(value < 0 || value > 3)
					throw new ArgumentOutOfRangeException("Contrast value is out of range");

				this.ViewState["Contrast"] = value;
			}
		}

		/// <summary>
		/// Absent from the test in Params that decides whether any query is built. On its own it
		/// produces nothing; &amp;co=True is appended only when another setting already triggers
		/// the query.
		/// </summary>
		[Category("Behavior"), DefaultValue(false), Bindable(true), Description("Whether or not you would like the output cached. Can be very powerfull but be shure to know what you're doing. Don't cache 300 large images.")]
		public virtual bool CacheOutput
		{
			get
			{
				object b = this.ViewState["CacheOutput"];
				return b != null && (bool)b;
			}

			set
			{
				this.ViewState["CacheOutput"] = value;
			}
		}

		/// <summary>
		/// A missing entry, or an assigned null, reads back as the empty string. Params can
		/// therefore test Length without a null check. The value is URL-encoded into sn.
		/// </summary>
		[Category("Behavior"), DefaultValue(""), Bindable(true), Description("Gets or sets the preset name in the Save dialog on 'Save image as'.")]
		public virtual string SaveName
		{
			get 
			{
				object o = this.ViewState["SaveName"];
				return o != null ? (string)o : string.Empty; 
			}

			set
			{
				this.ViewState["SaveName"] = value;
			}
		}

		/// <summary>
		/// Like SaveName, null reads as empty. A non-empty value both triggers the query and is
		/// sent URL-encoded as ct.
		/// </summary>
		[Category("Behavior"), DefaultValue(""), Bindable(true), Description("Gets or sets the copyright text.")]
		public virtual string Copyright
		{
			get 
			{
				object o = this.ViewState["Copyright"];
				return o != null ? (string)o : string.Empty; 
			}

			set
			{
				this.ViewState["Copyright"] = value;
			}
		}

		[Category("Behavior"), DefaultValue(0), Bindable(true), Description("The fontsize for the copyright text.")]
		public virtual int CopyrightSize
		{
			get
			{
				
				object i = this.ViewState["CopyrightSize"];
				return i == null ? 0 : (int)i;
			}

			set
			{
				this.ViewState["CopyrightSize"] = value;
			}
		}

		/// <summary>
		/// When true, AddAttributesToRender passes the resolved path through Shared.Encrypt instead
		/// of URL-encoding it. Params also adds e=True.
		/// </summary>
		[Category("Behavior"), DefaultValue(false), Bindable(true), Description("Whether or not you would like the src of the image to be encrypted. It helps in preventing download of the original image.")]
		public virtual bool EncryptSrc
		{
			get
			{
				object b = this.ViewState["EncryptSrc"];
				return (b != null && (bool)b);
			}

			set
			{
				this.ViewState["EncryptSrc"] = value;
			}
		}

		[Category("Behavior"), DefaultValue(false), Bindable(true), Description("Whether or not you would like to disable right mouse button. Works only if JavaScript is enabled.")]
		public virtual bool DisableRightClick
		{
			get
			{
				object b = this.ViewState["DisableRightClick"];
				return (b != null && (bool)b);
			}

			set
			{
				this.ViewState["DisableRightClick"] = value;
			}
		}

		/// <summary>
		/// When true, adds lp=True to the query. It is one of the settings that on its own triggers
		/// the rewrite.
		/// </summary>
		[Category("Behavior"), DefaultValue(false), Bindable(true), Description("Whether or not you would like to protect your images from leechers / deeplinkers.")]
		public virtual bool LeechProtect
		{
			get
			{
				object b = this.ViewState["LeechProtect"];
				return (b != null && (bool)b);
			}

			set
			{
				this.ViewState["LeechProtect"] = value;
			}
		}		

		/// <summary>
		/// Builds the settings query, writing each setting only when it differs from its default.
		/// Pairs come in a fixed order (lp, e, ct, cts, sn, w, h, rq, oq, g, n, s, q, b, c, co),
		/// each starting with &amp;, so the result can follow src=... directly. Example: MaxWidth
		/// 200 and Grayscale true give &amp;w=200&amp;g=True. With every setting at its default the
		/// result is empty, and AddAttributesToRender then leaves ImageUrl alone.
		/// </summary>
		[Description("The querystring which is appended to the ImageUrl")]
		public string Params
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				if(this.MaxWidth > 0 || this.MaxHeight > 0 || this.ResizingQuality != ResizeQuality.Medium || this.OutputQuality != 75 || this.Grayscale || this.LeechProtect || this.EncryptSrc || this.Copyright.Length > 0 || this.SaveName.Length > 0 || this.Negative || this.Sepia || this.Quantize || this.Brightness != 0 || this.Contrast != 1)
				{
					if(this.LeechProtect)
						sb.Append("&lp=" + this.LeechProtect);
					if(this.EncryptSrc)
						sb.Append("&e=" + this.EncryptSrc);
					if(this.Copyright.Length > 0)
					{
						// URL-encoded because free text may contain & or =, which would split the
						// query into extra pairs.
						sb.Append("&ct=" + HttpUtility.UrlEncode(this.Copyright));
						if(this.CopyrightSize > 0)
							sb.Append("&cts=" + this.CopyrightSize);
					}
					if(this.SaveName.Length > 0)
						sb.Append("&sn=" + HttpUtility.UrlEncode(this.SaveName));
					if(this.MaxWidth > 0)
						sb.Append("&w=" + this.MaxWidth);
					if(this.MaxHeight > 0)
						sb.Append("&h=" + this.MaxHeight);
					if(this.ResizingQuality != ResizeQuality.Medium)
						sb.Append("&rq=" + (int)this.ResizingQuality);
					if(this.OutputQuality != 75)
						sb.Append("&oq=" + this.OutputQuality);
					if(this.Grayscale)
						sb.Append("&g=" + this.Grayscale);
					if(this.Negative)
						sb.Append("&n=" + this.Negative);
					if(this.Sepia)
						sb.Append("&s=" + this.Sepia);
					if(this.Quantize)
						sb.Append("&q=" + this.Quantize);
					if(this.Brightness != 0 )
						sb.Append("&b=" + this.Brightness);
					if(this.Contrast != 1)
						sb.Append("&c=" + this.Contrast);
					if(this.CacheOutput)
						sb.Append("&co=" + this.CacheOutput);

				}
				return sb.ToString();
			}
		}

		#endregion


		
		/// <summary>
		/// Hides the inherited DesignMode with a check of the page's site. When the page is hosted
		/// on a designer surface, the control shows its plain ImageUrl without the handler rewrite.
		/// A missing Page or Site counts as not in design mode.
		/// </summary>
		private bool DesignMode
		{
			get {
				if(this.Page != null && this.Page.Site != null && this.Page.Site.DesignMode)
					return true;
				return false;
			}
		}


		/// <summary>
		/// Replaces ImageUrl before calling the base, because the base writes the src attribute
		/// from ImageUrl; calling it first would emit the unprocessed path. The rewrite needs three
		/// things: a non-empty URL, no design mode, and a non-empty Params.
		/// </summary>
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			if(this.ImageUrl.Length > 0 && !this.DesignMode && this.Params.Length > 0)
			{
				// ResolveUrl turns an app-relative path into one from the site root. For example,
				// ~/img/a.jpg becomes /app/img/a.jpg for an application at /app.
				string src = ResolveUrl(this.ImageUrl);
				// Encrypted sources go through Shared.Encrypt as they are. Otherwise the path is
				// URL-encoded so its slashes and any & or ? cannot break the handler query;
				// /app/img/a.jpg becomes %2fapp%2fimg%2fa.jpg.
				if(this.EncryptSrc)
					src = Shared.Encrypt(src);
				else
					src = HttpUtility.UrlEncode(src);

				// The hash input is exactly this string, so changing the parameter order, the
				// encoding or the src= prefix changes what ComputeHashForQuery receives. Example:
				// src=%2fapp%2fimg%2fa.jpg&w=200. The hash output is then appended straight after
				// the query, with no separator added here.
				string query = "src=" + src + this.Params;
				// set new ImageUrl
				this.ImageUrl = "BetterImageProcessor.ashx?" + query +  Shared.ComputeHashForQuery(query);
			}

			// Added to the writer before the base call so it appears among the rendered tag's
			// attributes. The value is the literal inline script return false;.
			if(this.DisableRightClick)
				writer.AddAttribute("oncontextmenu", "return false;");

			base.AddAttributesToRender(writer);
		}

	}
}
#endregion
#region BetterImageButton Control

namespace BetterImageProcessor
{
	/// <summary>
	/// Same settings, query building and render-time rewrite as BetterImage, but on an ImageButton
	/// base so the image also acts as a submit control. A change to the properties or Params of one
	/// class needs the same change here, or the two controls will produce different queries for the
	/// same settings.
	/// </summary>
	[ToolboxBitmap(typeof(System.Web.UI.WebControls.ImageButton)), DefaultProperty("ImageUrl"), ToolboxData("<{0}:BetterImageButton runat=\"server\"></{0}:BetterImageButton>"), Designer(typeof(IBetterImageDesigner))]
	public class BetterImageButton : ImageButton, IBetterImage
	{
        #region Properties

		[Category("Behavior"), DefaultValue(0), Bindable(true), Description("The maximum width of the image.")]
		public virtual int MaxWidth
		{
			get 
			{
				object i = this.ViewState["MaxWidth"];
				return i == null ? 0 : (int)i;
			}

			set
			{
				this.ViewState["MaxWidth"] = value;
			}
		}
		
		[Category("Behavior"), DefaultValue(0), Bindable(true), Description("The maximum height of the image.")]
		public virtual int MaxHeight
		{
			get 
			{
				object i = this.ViewState["MaxHeight"];
				return i == null ? 0 : (int)i;
			}

			set
			{
				this.ViewState["MaxHeight"] = value;
			}
		}
		
		[Category("Behavior"), DefaultValue(ResizeQuality.Medium), Bindable(true), Description("The quality of the image.")]
		public virtual ResizeQuality ResizingQuality
		{
			get 
			{
				object i = this.ViewState["ResizingQuality"];
				return i == null ? ResizeQuality.Medium : (ResizeQuality)i;
			}

			set
			{
				this.ViewState["ResizingQuality"] = value;
			}
		}

		[Category("Behavior"), DefaultValue(75L), Bindable(true), Description("The output quality of the image. Works on jpeg images only!")]
		public virtual long OutputQuality
		{
			get
			{
				object i = this.ViewState["OutputQuality"];
				return i == null ? 75L : (long)i;
			}

			set
			{
				if(value < 0 || value > 100)
					throw new ArgumentOutOfRangeException("OutputQuality value is out of range");
				this.ViewState["OutputQuality"] = value;
			}
		}

		[Category("Behavior"), DefaultValue(false), Bindable(true), Description("Whether or not you would like the image grayscaled.")]
		public virtual bool Grayscale
		{
			get
			{
				object b = this.ViewState["Grayscale"];
				return (b != null && (bool)b);
			}

			set
			{
				this.ViewState["Grayscale"] = value;
			}
		}

		[Category("Behavior"), DefaultValue(false), Bindable(true), Description("Whether or not you would like a negative of the image.")]
		public virtual bool Negative
		{
			get
			{
				object b = this.ViewState["Negative"];
				return (b != null && (bool)b);
			}

			set
			{
				this.ViewState["Negative"] = value;
			}
		}

		[Category("Behavior"), DefaultValue(false), Bindable(true), Description("Whether or not you would like to turn your image into sepia.")]
		public virtual bool Sepia
		{
			get
			{
				object b = this.ViewState["Sepia"];
				return (b != null && (bool)b);
			}

			set
			{
				this.ViewState["Sepia"] = value;
			}
		}

		[Category("Behavior"), DefaultValue(false), Bindable(true), Description("Whether or not you would like to quantize your GIF images. It greatly enhances the quality at the cost of processingtime.")]
		public virtual bool Quantize
		{
			get
			{
				object b = this.ViewState["Quantize"];
				return (b != null && (bool)b);
			}

			set
			{
				this.ViewState["Quantize"] = value;
			}
		}

		[Category("Behavior"), DefaultValue(0), Bindable(true), Description("Adjust the brightness of your image. Choose a value between -1 and 1 where 0 is default.")]
		public virtual float Brightness
		{
			get
			{
				object b = this.ViewState["Brightness"];
				return b == null ? 0 : (float)b;
			}

			set
			{
				if(value < -1 || value > 1)
					throw new ArgumentOutOfRangeException("Brightness value is out of range");
				this.ViewState["Brightness"] = value;
			}
		}

		[Category("Behavior"), DefaultValue(1), Bindable(true), Description("Adjust the contrast of your image. Choose a value between 0 and 3 where 1 is default.")]
		public virtual float Contrast
		{
			get
			{
				
				object b = this.ViewState["Contrast"];
				return b == null ? 1 : (float)b;
			}

			set
			{
				if(value < 0 || value > 3)
					throw new ArgumentOutOfRangeException("Contrast value is out of range");

				this.ViewState["Contrast"] = value;
			}
		}

		[Category("Behavior"), DefaultValue(false), Bindable(true), Description("Whether or not you would like the output cached. Can be very powerfull but be shure to know what you're doing. Don't cache 300 large images.")]
		public virtual bool CacheOutput
		{
			get
			{
				object b = this.ViewState["CacheOutput"];
				return b != null && (bool)b;
			}

			set
			{
				this.ViewState["CacheOutput"] = value;
			}
		}

		[Category("Behavior"), DefaultValue(""), Bindable(true), Description("Gets or sets the preset name in the Save dialog on 'Save image as'.")]
		public virtual string SaveName
		{
			get 
			{
				object o = this.ViewState["SaveName"];
				return o != null ? (string)o : string.Empty; 
			}

			set
			{
				this.ViewState["SaveName"] = value;
			}
		}

		[Category("Behavior"), DefaultValue(""), Bindable(true), Description("Gets or sets the copyright text.")]
		public virtual string Copyright
		{
			get 
			{
				object o = this.ViewState["Copyright"];
				return o != null ? (string)o : string.Empty; 
			}

			set
			{
				this.ViewState["Copyright"] = value;
			}
		}

		[Category("Behavior"), DefaultValue(0), Bindable(true), Description("The fontsize for the copyright text.")]
		public virtual int CopyrightSize
		{
			get
			{
				
				object i = this.ViewState["CopyrightSize"];
				return i == null ? 0 : (int)i;
			}

			set
			{
				this.ViewState["CopyrightSize"] = value;
			}
		}

		[Category("Behavior"), DefaultValue(false), Bindable(true), Description("Whether or not you would like the src of the image to be encrypted. It helps in preventing download of the original image.")]
		public virtual bool EncryptSrc
		{
			get
			{
				object b = this.ViewState["EncryptSrc"];
				return (b != null && (bool)b);
			}

			set
			{
				this.ViewState["EncryptSrc"] = value;
			}
		}

		[Category("Behavior"), DefaultValue(false), Bindable(true), Description("Whether or not you would like to disable right mouse button. Works only if JavaScript is enabled.")]
		public virtual bool DisableRightClick
		{
			get
			{
				object b = this.ViewState["DisableRightClick"];
				return (b != null && (bool)b);
			}

			set
			{
				this.ViewState["DisableRightClick"] = value;
			}
		}

		[Category("Behavior"), DefaultValue(false), Bindable(true), Description("Whether or not you would like to protect your images from leechers / deeplinkers.")]
		public virtual bool LeechProtect
		{
			get
			{
				object b = this.ViewState["LeechProtect"];
				return (b != null && (bool)b);
			}

			set
			{
				this.ViewState["LeechProtect"] = value;
			}
		}		

		/// <summary>
		/// Same order and default checks as BetterImage.Params, so equal settings on both controls
		/// give the same query text.
		/// </summary>
		[Description("The querystring which is appended to the ImageUrl")]
		public string Params
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				if(this.MaxWidth > 0 || this.MaxHeight > 0 || this.ResizingQuality != ResizeQuality.Medium || this.OutputQuality != 75 || this.Grayscale || this.LeechProtect || this.EncryptSrc || this.Copyright.Length > 0 || this.SaveName.Length > 0 || this.Negative || this.Sepia || this.Quantize || this.Brightness != 0 || this.Contrast != 1)
				{
					if(this.LeechProtect)
						sb.Append("&lp=" + this.LeechProtect);
					if(this.EncryptSrc)
						sb.Append("&e=" + this.EncryptSrc);
					if(this.Copyright.Length > 0)
					{
						sb.Append("&ct=" + HttpUtility.UrlEncode(this.Copyright));
						if(this.CopyrightSize > 0)
							sb.Append("&cts=" + this.CopyrightSize);
					}
					if(this.SaveName.Length > 0)
						sb.Append("&sn=" + HttpUtility.UrlEncode(this.SaveName));
					if(this.MaxWidth > 0)
						sb.Append("&w=" + this.MaxWidth);
					if(this.MaxHeight > 0)
						sb.Append("&h=" + this.MaxHeight);
					if(this.ResizingQuality != ResizeQuality.Medium)
						sb.Append("&rq=" + (int)this.ResizingQuality);
					if(this.OutputQuality != 75)
						sb.Append("&oq=" + this.OutputQuality);
					if(this.Grayscale)
						sb.Append("&g=" + this.Grayscale);
					if(this.Negative)
						sb.Append("&n=" + this.Negative);
					if(this.Sepia)
						sb.Append("&s=" + this.Sepia);
					if(this.Quantize)
						sb.Append("&q=" + this.Quantize);
					if(this.Brightness != 0 )
						sb.Append("&b=" + this.Brightness);
					if(this.Contrast != 1)
						sb.Append("&c=" + this.Contrast);
					if(this.CacheOutput)
						sb.Append("&co=" + this.CacheOutput);

				}
				return sb.ToString();
			}
		}

		#endregion


		
		private bool DesignMode
		{
			get {
				if(this.Page != null && this.Page.Site != null && this.Page.Site.DesignMode)
					return true;
				return false;
			}
		}


		/// <summary>
		/// Same rewrite as in BetterImage. For an ImageButton the base call writes the image
		/// input's attributes from ImageUrl, so the replacement has to come first.
		/// </summary>
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			if(this.ImageUrl.Length > 0 && !this.DesignMode && this.Params.Length > 0)
			{
				string src = ResolveUrl(this.ImageUrl);
				if(this.EncryptSrc)
					src = Shared.Encrypt(src);
				else
					src = HttpUtility.UrlEncode(src);

				string query = "src=" + src + this.Params;
				// set new ImageUrl
				this.ImageUrl = "BetterImageProcessor.ashx?" + query +  Shared.ComputeHashForQuery(query);
			}

			if(this.DisableRightClick)
				writer.AddAttribute("oncontextmenu", "return false;");

			base.AddAttributesToRender(writer);
		}
	}
}
#endregion

#region ImageLink Control
namespace BetterImageProcessor
{
	/// <summary>
	/// A HyperLink whose click is routed through the client function openImage with the window
	/// settings below. It must be rendered inside a server form.
	/// </summary>
	[ToolboxBitmap(typeof(HyperLink)), DefaultProperty("Text"), ToolboxData("<{0}:ImageLink runat=\"server\"></{0}:ImageLink>")]
	public class ImageLink : HyperLink
	{
        #region Properties

		/// <summary>
		/// Unset reads as ImageLink. The value is JavaScript-encoded into a single-quoted literal
		/// in the onclick script, so quotes in the title cannot end the literal.
		/// </summary>
		[Category("Behavior"), DefaultValue("ImageLink"), Bindable(true), Description("The WindowTitle of the opened window.")]
		public virtual string WindowTitle
		{
			get 
			{
				object o = this.ViewState["WindowTitle"];
				return o != null ? (string)o : "ImageLink"; 
			}

			set
			{
				this.ViewState["WindowTitle"] = value;
			}
		}

		/// <summary>
		/// Passed unchanged as the last argument to openImage. Left is passed just before it.
		/// </summary>
		[Category("Behavior"), DefaultValue(0), Bindable(true), Description("How many pixels from Top you would like to place the window.")]
		public virtual int Top
		{
			get 
			{
				object i = this.ViewState["Top"];
				return i == null ? 0 : (int)i;
			}

			set
			{
				this.ViewState["Top"] = value;
			}
		}	
		[Category("Behavior"), DefaultValue(0), Bindable(true), Description("How many pixels from Left you would like to place the window.")]
		public virtual int Left
		{
			get 
			{
				object i = this.ViewState["Left"];
				return i == null ? 0 : (int)i;
			}

			set
			{
				this.ViewState["Left"] = value;
			}
		}

		/// <summary>
		/// Defaults to true because a missing ViewState entry reads as true, unlike the false
		/// defaults of the image controls' flags.
		/// </summary>
		[Category("Behavior"), DefaultValue(true), Bindable(true), Description("Autoclose the opened window on focus lost.")]
		public virtual bool AutoClose
		{
			get
			{
				object b = this.ViewState["AutoClose"];
				return b == null || (bool)b;
			}

			set
			{
				this.ViewState["AutoClose"] = value;
			}
		}


		/// <summary>
		/// Same true-by-default pattern as AutoClose. It is passed as the third argument to
		/// openImage.
		/// </summary>
		[Category("Behavior"), DefaultValue(true), Bindable(true), Description("Autocenter the opened window.")]
		public virtual bool AutoCenter
		{
			get
			{
				object b = this.ViewState["AutoCenter"];
				return b == null || (bool)b;
			}

			set
			{
				this.ViewState["AutoCenter"] = value;
			}
		}
	
		#endregion

		/// <summary>
		/// Calls the base first so href and the other HyperLink attributes are added, then adds
		/// onclick. With defaults the handler is return
		/// openImage(this.href,'ImageLink',true,true,0,0); and the browser cancels navigation when
		/// that call returns false.
		/// </summary>
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			base.AddAttributesToRender(writer);
			string val = "return openImage(this.href,'" + 
				HttpUtility.JavaScriptStringEncode(WindowTitle) + "'," +
				(AutoClose ? "true," : "false,") +
				(AutoCenter ? "true," : "false,") +
				Left + "," +
				Top + 
				");";
			
			// The true argument HTML-encodes the value for the attribute. The browser decodes the
			// escaped quotes back before it runs the script.
			writer.AddAttribute(HtmlTextWriterAttribute.Onclick, val, true);
		}

		
		protected override void OnPreRender(EventArgs e)
		{			
			// Keyed by the fixed name ImageLink, so any number of ImageLink controls on one page
			// emit a single script tag. Registering during PreRender places it before rendering
			// begins.
			if(!Page.IsClientScriptBlockRegistered("ImageLink"))
			{
				// The onclick calls openImage, which this control does not define. This handler
				// request is the only script the control adds to the page.
				string script = "<script type=\"text/javascript\" src=\"BetterImageProcessor.ashx?js=bil\"></script>";
					Page.RegisterClientScriptBlock("ImageLink",script);
			}
			
			base.OnPreRender (e);
	
		}

		protected override void Render(HtmlTextWriter writer)
		{
			// Throws unless the control sits inside a form with runat=server, before any markup is
			// written.
			this.Page.VerifyRenderingInServerForm(this);
			base.Render(writer);
		}
	}
}
#endregion

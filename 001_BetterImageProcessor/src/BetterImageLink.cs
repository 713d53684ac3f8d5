/*
 * Renders a hyperlinked image whose thumbnail and link target are both rewritten to point at
 * BetterImageProcessor.ashx, with query strings built from the control's settings. Every setting
 * lives in ViewState and falls back to a default when unset. Params builds the query part both
 * URLs share, and ThumbParams and MaxParams put their own size limits in front of it.
 * AddAttributesToRender joins these to the encoded source path, appends the value from
 * Shared.ComputeHashForQuery, and replaces NavigateUrl and ImageUrl just before the base class
 * writes the attributes.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Resources;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Drawing;
using System.Text;

namespace BetterImageProcessor
{
	/// <summary>
	/// Adds handler-based URL rewriting and all the image settings to ImageLink; the Designer
	/// attribute ties the control to BetterImageLinkDesigner for the editor preview.
	/// </summary>
	[ToolboxData(@"<{0}:BetterImageLink runat=""server""></{0}:BetterImageLink>")]
	[DefaultProperty("ImageUrl")]
	[ToolboxBitmap(typeof(System.Web.UI.WebControls.Image))]
	[Designer(typeof(BetterImageLinkDesigner))]
	public class BetterImageLink : ImageLink, IBetterImage
	{
		#region Public properties

		[Description("The maximum width of the opened image."), Bindable(true), Category("Behavior"), DefaultValue(0)]
		public virtual int MaxWidth
		{
			get
			{
				// Each setting reads its ViewState entry and returns the stated default when it
				// was never assigned; here an unset or zero MaxWidth means no width limit is sent
				// to the handler.
				object o = ViewState["MaxWidth"];
				if(o != null)
					return (int)o;
				else
					return 0;
			}
			set
			{
				ViewState["MaxWidth"] = value;
			}
		}

		[Description("The maximum height of the opened image."), Bindable(true), Category("Behavior"), DefaultValue(0)]
		public virtual int MaxHeight
		{
			get
			{
				object o = ViewState["MaxHeight"];
				if(o != null)
					return (int)o;
				else
					return 0;
			}
			set
			{
				ViewState["MaxHeight"] = value;
			}
		}

		[Description("The quality of the image."), Bindable(true), Category("Behavior"), DefaultValue(ResizeQuality.Medium)]
		public virtual ResizeQuality ResizingQuality
		{
			get
			{
				object o = ViewState["ResizingQuality"];
				if(o != null)
					return (ResizeQuality)o;
				else
					return ResizeQuality.Medium;
			}
			set
			{
				ViewState["ResizingQuality"] = value;
			}
		}

		[Description("The output quality of the image. Works on jpeg images only!"), Bindable(true), Category("Behavior"), DefaultValue(75L)]
		public virtual long OutputQuality
		{
			get
			{
				object o = ViewState["OutputQuality"];
				if(o != null)
					return (long)o;
				else
					return 75L;
			}
			set
			{
				// Values outside 0..100 are rejected before storing, so ViewState only holds a
				// valid quality; after a rejected value the previous one stays in place.
				if (value < 0 || value > 100)
				{
					throw new ArgumentOutOfRangeException("OutputQuality value is out of range");
				}
				ViewState["OutputQuality"] = value;
			}
		}

		[Description("Whether or not you would like the image grayscaled."), Bindable(true), Category("Behavior"), DefaultValue(false)]
		public virtual bool Grayscale
		{
			get
			{
				object o = ViewState["Grayscale"];
				return (o != null) ? (bool)o : false;
			}
			set
			{
				ViewState["Grayscale"] = value;
			}
		}

		[Description("Whether or not you would like a negative of the image."), Bindable(true), Category("Behavior"), DefaultValue(false)]
		public virtual bool Negative
		{
			get
			{
				object o = ViewState["Negative"];
				return (o != null) ? (bool)o : false;
			}
			set
			{
				ViewState["Negative"] = value;
			}
		}

		[Description("Whether or not you would like to turn the image into sepia."), Bindable(true), Category("Behavior"), DefaultValue(false)]
		public virtual bool Sepia
		{
			get
			{
				object o = ViewState["Sepia"];
				return (o != null) ? (bool)o : false;
			}
			set
			{
				ViewState["Sepia"] = value;
			}
		}

		[Description("Whether or not you would like to quantize your GIF images. It greatly enhances the quality at the cost of processingtime."), Bindable(true), Category("Behavior"), DefaultValue(false)]
		public virtual bool Quantize
		{
			get
			{
				object o = ViewState["Quantize"];
				return (o != null) ? (bool)o : false;
			}
			set
			{
				ViewState["Quantize"] = value;
			}
		}

		[Description("Adjust the brightness of the images. Choose a value between -1 and 1 where 0 is default."), Bindable(true), Category("Behavior"), DefaultValue(0)]
		public virtual float Brightness
		{
			get
			{
				object o = ViewState["Brightness"];
				if(o != null)
					return (float)o;
				else
					return 0.0f;
			}
			set
			{
				// The range -1..1 is enforced here; 0 is the neutral value, and Params leaves it
				// out of the query.
				if (value < -1 || value > 1)
				{
					throw new ArgumentOutOfRangeException("Brightness value is out of range");
				}
				ViewState["Brightness"] = value;
			}
		}

		[Description("Adjust the contrast of the image. Choose a value between 0 and 3 where 1 is default."), Bindable(true), Category("Behavior"), DefaultValue(1)]
		public virtual float Contrast
		{
			get
			{
				object o = ViewState["Contrast"];
				if(o != null)
					return (float)o;
				else
					return 1f;
			}
			set
			{
				// The range is 0..3; 1 is neutral, and Params leaves it out of the query.
				if (value < 0 || value > 3)
				{
					throw new ArgumentOutOfRangeException("Contrast value is out of range");
				}
				ViewState["Contrast"] = value;
			}
		}

		[Description("The maximum width of the thumbnail."), Bindable(true), Category("Behavior"), DefaultValue(0)]
		public virtual int ThumbWidth
		{
			get
			{
				object o = ViewState["ThumbWidth"];
				if(o != null)
					return (int)o;
				else
					return 0;
			}
			set
			{
				ViewState["ThumbWidth"] = value;
			}
		}

		[Description("The maximum height of the thumbnail."), Bindable(true), Category("Behavior"), DefaultValue(0)]
		public virtual int ThumbHeight
		{
			get
			{
				object o = ViewState["ThumbHeight"];
				if(o != null)
					return (int)o;
				else
					return 0;
			}
			set
			{
				ViewState["ThumbHeight"] = value;
			}
		}

		[Description("Whether or not you would like the output cached. Can be very powerfull but be shure to know what you're doing. Don't cache 300 large images."), Bindable(true), Category("Behavior"), DefaultValue(false)]
		public virtual bool CacheOutput
		{
			get
			{
				object o = ViewState["CacheOutput"];
				return (o != null) ? (bool)o : false;
			}
			set
			{
				ViewState["CacheOutput"] = value;
			}
		}

		[Description("Gets or sets the preset name in the Save dialog on 'Save image as'."), Bindable(true), Category("Behavior"), DefaultValue("")]
		public virtual string SaveName
		{
			get
			{
				object o = ViewState["SaveName"];
				if(o != null)
					return (string)o;
				else
					return string.Empty;
			}
			set
			{
				ViewState["SaveName"] = value;
			}
		}

		[Description("Gets or sets the copyright text."), Bindable(true), Category("Behavior"), DefaultValue("")]
		public virtual string Copyright
		{
			get
			{
				object o = ViewState["Copyright"];
				if(o != null)
					return (string)o;
				else
					return string.Empty;
			}
			set
			{
				ViewState["Copyright"] = value;
			}
		}

		[Description("The fontsize for the copyright text."), Bindable(true), Category("Behavior"), DefaultValue(0)]
		public virtual int CopyrightSize
		{
			get
			{
				object o = ViewState["CopyrightSize"];
				if(o != null)
					return (int)o;
				else
					return 0;
			}
			set
			{
				ViewState["CopyrightSize"] = value;
			}
		}

		[Description("Whether or not you would like the src of the image to be encrypted. It helps in preventing download of the original image."), Bindable(true), Category("Behavior"), DefaultValue(false)]
		public virtual bool EncryptSrc
		{
			get
			{
				object o = ViewState["EncryptSrc"];
				return (o != null) ? (bool)o : false;
			}
			set
			{
				ViewState["EncryptSrc"] = value;
			}
		}

		[Description("Whether or not you would like to disable right mouse button. Works only if JavaScript is enabled."), Bindable(true), Category("Behavior"), DefaultValue(false)]
		public virtual bool DisableRightClick
		{
			get
			{
				object o = ViewState["DisableRightClick"];
				return (o != null) ? (bool)o : false;
			}
			set
			{
				ViewState["DisableRightClick"] = value;
			}
		}

		[Description("Whether or not you would like to protect your images from leechers / deeplinkers."), Bindable(true), Category("Behavior"), DefaultValue(false)]
		public virtual bool LeechProtect
		{
			get
			{
				object o = ViewState["LeechProtect"];
				return (o != null) ? (bool)o : false;
			}
			set
			{
				ViewState["LeechProtect"] = value;
			}
		}
		#endregion

		#region Public functions

		[Description("The base querystring which is appended to the ImageUrl of both the thumbnail as the enlarged image.")]
		public string Params
		{
			get
			{
				StringBuilder sbParams = new StringBuilder();
				// The outer test lists every setting that differs from its default, so a control
				// with all defaults yields an empty string.
				if( ResizingQuality != ResizeQuality.Medium ||
					OutputQuality != 75 ||
					Grayscale ||
					LeechProtect ||
					EncryptSrc ||
					Copyright.Length != 0 ||
					SaveName.Length != 0 ||
					Negative ||
					Sepia ||
					Quantize ||
					Brightness != 0.0f ||
					Contrast != 1.0f)
				{
					// Each piece begins with '&' because it is appended after the src value;
					// booleans go through bool.ToString, so Grayscale, for example, gives
					// '&g=True'.
					if(LeechProtect)
						sbParams.Append("&lp=" + LeechProtect);
					if(EncryptSrc)
						sbParams.Append("&e=" + EncryptSrc);
					if(Copyright.Length != 0)
					{
						sbParams.Append("&ct=" + HttpUtility.UrlEncode(Copyright));
						if(CopyrightSize > 0)
							sbParams.Append("&cts=" + CopyrightSize);
					}
					if(SaveName.Length != 0)
					{
						sbParams.Append("&sn=" + HttpUtility.UrlEncode(SaveName));
					}
					// The enum is sent as its integer value.
					if(ResizingQuality != ResizeQuality.Medium)
						sbParams.Append("&rq=" + ((int)ResizingQuality).ToString());
					if(OutputQuality != 75L)
						sbParams.Append("&oq=" + OutputQuality);
					if(Grayscale)
						sbParams.Append("&g=" + Grayscale);
					if(Negative)
						sbParams.Append("&n=" + Negative);
					if(Sepia)
						sbParams.Append("&s=" + Sepia);
					if(Quantize)
						sbParams.Append("&q=" + Quantize);
					if(Brightness != 0.0f)
						sbParams.Append("&b=" + Brightness);
					if(Contrast != 1.0f)
						sbParams.Append("&c=" + Contrast);
				}
				return sbParams.ToString();
			}
		}

		[Description("The querystring which is appended to the ImageUrl of the thumbnail.")]
		public string ThumbParams
		{
			get
			{
				StringBuilder sbParams = new StringBuilder();
				// Example: ThumbWidth 120, ThumbHeight 0 and all else default yields '&w=120'; a
				// side set to zero sends no limit.
				if(ThumbWidth > 0 || ThumbHeight > 0)
				{
					if(ThumbWidth > 0)
						sbParams.Append("&w=" + ThumbWidth);
					if(ThumbHeight > 0)
						sbParams.Append("&h=" + ThumbHeight);
				}
				sbParams.Append(Params);
				// The cache flag is added only when some other parameter exists, so CacheOutput on
				// its own never routes the image through the handler.
				if(sbParams.Length > 0)
				{
					if(CacheOutput)
						sbParams.Append("&co=" + CacheOutput);
				}
				return sbParams.ToString();
			}
		}

		[Description("The querystring which is appended to the ImageUrl of the enlarged image.")]
		public string MaxParams
		{
			get
			{
				StringBuilder sbParams = new StringBuilder();
				if(MaxWidth > 0 || MaxHeight > 0)
				{
					if(MaxWidth > 0)
						sbParams.Append("&w=" + MaxWidth);
					if(MaxHeight > 0)
						sbParams.Append("&h=" + MaxHeight);
				}
				// Uses the same Params as the thumbnail; only the size limits differ between the
				// two URLs.
				sbParams.Append(Params);
				if(sbParams.Length > 0)
				{
					if(CacheOutput)
						sbParams.Append("&co=" + CacheOutput);
				}
				return sbParams.ToString();
			}
		}
		#endregion

		/// <summary>
		/// Returns false when there is no Page or the page has no Site, so only a hosting editor
		/// makes this true.
		/// </summary>
		private bool DesignMode
		{
			get
			{
				if(this.Page == null || this.Page.Site == null) return(false);
				return(this.Page.Site.DesignMode);
			}
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			// In the editor, or when there is no ImageUrl, the URLs stay as written and only the
			// right-click attribute is applied.
			if(ImageUrl.Length > 0 && !DesignMode)
			{
				// The handler path is relative, so it resolves against the page's folder.
				string strHandlerUrl = "BetterImageProcessor.ashx?";
				// ResolveUrl turns an app-relative '~/' path into a usable path; the result is
				// then either passed to Shared.Encrypt or URL-encoded, never both.
				string strQuerySrc = ResolveUrl(ImageUrl);
				if(EncryptSrc)
					strQuerySrc = Shared.Encrypt(strQuerySrc);
				else
					strQuerySrc = HttpUtility.UrlEncode(strQuerySrc);
				string baseQuery = "src=" + strQuerySrc;

				// NavigateUrl is computed before ImageUrl is overwritten below; reversing that
				// order would make the link point at the thumbnail handler URL instead of the
				// source image.
				if(MaxParams.Length > 0)
				{
					string strQueryMax = baseQuery + MaxParams;
					// The value from Shared.ComputeHashForQuery is computed over exactly the query
					// text in front of it, so any change to that query must happen before this
					// call.
					NavigateUrl = strHandlerUrl + strQueryMax + Shared.ComputeHashForQuery(strQueryMax);
				}
				else
				{
					// With no enlargement settings, the link points straight at the ImageUrl value
					// as given.
					NavigateUrl = ImageUrl;
				}
				// If ThumbParams is empty, the thumbnail keeps its original ImageUrl.
				if(ThumbParams.Length > 0)
				{
					string strQueryThumb = baseQuery + ThumbParams;
					ImageUrl = strHandlerUrl + strQueryThumb + Shared.ComputeHashForQuery(strQueryThumb);
				}
			}
			// Attributes added to the writer attach to the next tag the base class opens, so this
			// must run before base.AddAttributesToRender.
			if(DisableRightClick)
				writer.AddAttribute("oncontextmenu", "return false;");
			base.AddAttributesToRender(writer);
		}
	}
}

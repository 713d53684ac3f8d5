/*
 * Builds the editor preview of BetterImage and BetterImageButton, like BetterImageLinkDesigner:
 * the base designer renders the control, and width, height and an old Internet Explorer filter
 * style are injected into its img tag.
 */
using System;
using System.Web.UI.Design;
using System.Web.UI.WebControls;

namespace BetterImageProcessor
{
	public class IBetterImageDesigner : ControlDesigner
	{
		public override string GetDesignTimeHtml()
		{
			IBetterImage betterImage = (IBetterImage)base.Component;
			string html = String.Empty;
			try
			{
				string width = String.Empty;
				string height = String.Empty;
				if (betterImage.MaxWidth > 0)
				{
					width = "width:" + Unit.Pixel(betterImage.MaxWidth).ToString() + ";";
				}
				if (betterImage.MaxHeight > 0)
				{
					height = "height:" + Unit.Pixel(betterImage.MaxHeight).ToString() + ";";
				}
				html = base.GetDesignTimeHtml();
				string style = width + height;
				string filter = String.Empty;
				if (betterImage.Grayscale) filter += "grayscale=1,";
				if (betterImage.Negative) filter += "invert=1,";
				// Only Grayscale and Negative get a preview filter, as in BetterImageLinkDesigner.
				if (filter.Length > 0) style += "filter:progid:DXImageTransform.Microsoft.BasicImage(" + filter + ");";
				// BetterImage renders an img tag, BetterImageButton an input tag of type image.
				if (style.Length > 0) html = html.Replace("<img", "<img style=\"" + style + "\"").Replace("<input", "<input style=\"" + style + "\"");
			}
			catch (Exception ex)
			{
				html = GetErrorDesignTimeHtml(ex);
			}

			// Covers the case where rendering produced no markup at all.
			if (html.Length == 0)
			{
				html = GetEmptyDesignTimeHtml();
			}
			return html;
		}
	}
}

/*
 * Builds the editor preview by letting the base designer render the control and then injecting
 * width, height and an old Internet Explorer filter style into its img tag.
 */
using System;
using System.Web.UI.Design;
using System.Web.UI.WebControls;

namespace BetterImageProcessor
{
	public class BetterImageLinkDesigner : ControlDesigner
	{
		public override string GetDesignTimeHtml()
		{
			BetterImageLink betterImageLink = (BetterImageLink)base.Component;
			string html = String.Empty;
			string text = betterImageLink.Text;
			try
			{
				string width = String.Empty;
				string height = String.Empty;
				// A control with neither an image nor text would render nothing, so placeholder
				// text is set here for the preview and restored in finally.
				if( betterImageLink.ImageUrl.Length == 0 &&
					betterImageLink.Text.Length == 0)
					betterImageLink.Text = "BetterImageLink";
				if (betterImageLink.ThumbWidth > 0)
				{
					width = "width:" + Unit.Pixel(betterImageLink.ThumbWidth).ToString() + ";";
				}
				if (betterImageLink.ThumbHeight > 0)
				{
					height = "height:" + Unit.Pixel(betterImageLink.ThumbHeight).ToString() + ";";
				}
				html = base.GetDesignTimeHtml();
				string style = width + height;
				string filter = String.Empty;
				if (betterImageLink.Grayscale) filter += "grayscale=1,";
				if (betterImageLink.Negative) filter += "invert=1,";
				// Only Grayscale and Negative get a preview filter; the other colour settings are
				// not shown in the editor.
				if (filter.Length > 0) style += "filter:progid:DXImageTransform.Microsoft.BasicImage(" + filter + ");";
				if (style.Length > 0) html = html.Replace("<img", "<img style=\"" + style + "\"");
			}
			catch (Exception ex)
			{
				html = GetErrorDesignTimeHtml(ex);
			}
			finally
			{
				betterImageLink.Text = text;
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

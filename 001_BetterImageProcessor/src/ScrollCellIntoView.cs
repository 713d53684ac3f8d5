using System;
using System.ComponentModel;
using System.Web.UI;

namespace BetterImageProcessor
{
	/// <summary>
	/// Places a cell into view.
	/// </summary>
	[ToolboxItem(false)]
	public class ScrollCellIntoView:Control
	{
		#region Public Properties

		
		/// <summary>
		/// Gets/Sets the table control. 
		/// </summary>
		/// <value>The name of the table control.</value>
		[DescriptionAttribute("The ClientID of the table where the cell is in")]
		[CategoryAttribute("Behavior")]
		[DefaultValue("")]
		public string TableControl
		{
			get
			{
				string s = (string)ViewState["TableControl"];
				return ((s == null) ? String.Empty : s);
			}
			set
			{
				ViewState["TableControl"] = value;
			}
		}

		/// <summary>
		/// Gets/Sets the Cell Index.
		/// </summary>
		/// <value>The cell index.</value>
		[DefaultValue(0)]
		[DescriptionAttribute("The index of the cell to scroll into view")]
		[CategoryAttribute("Behavior")]
		public int CellIndex
		{
			get
			{
				object o = ViewState["CellIndex"];
				return ((o == null) ? 0 : (int)o);
			}
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("value");
				}
				ViewState["CellIndex"] = value;
			}
		}
		
		#endregion
		#region Private Methods

		/// <summary>
		/// Raises the <see cref="E:System.Web.UI.Control.PreRender"></see> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"></see> object that contains the event data.</param>
		protected override void OnPreRender(EventArgs e)
		{
			//Render the scroll function
			if (!Page.IsClientScriptBlockRegistered("ScrollCellIntoView"))
			{
				string js = "<script type=\"text/javascript\" src=\"BetterImageProcessor.ashx?js=sciv\"></script>";
				Page.RegisterClientScriptBlock("ScrollCellIntoView", js);
			}
			//Render the startup script
			string script = "\r\n<script type=\"text/javascript\">\r\n<!--//ScrollCellIntoView\r\n    scrollCellIntoView('" + TableControl + "','" + CellIndex.ToString() + "');\r\n//-->\r\n</script>";
			Page.RegisterStartupScript(this.ClientID, script);
		}

		/// <summary>
		/// Renders the control to the specified HTML writer.
		/// </summary>
		/// <param name="writer">The output stream that receives the rendered HTML content.</param>
		protected override void Render(HtmlTextWriter writer)
		{
			//Verify the control is rendered inside a form
			Page.VerifyRenderingInServerForm(this);
			base.Render(writer);
		}
		
		#endregion
	}
}

#region using

using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

#endregion

namespace BetterImageProcessor
{
    /// <summary>
    /// Keeps a target element's scroll position across postbacks by round-tripping two hidden form
    /// fields and starting a client script object.
    /// </summary>
    [
    ToolboxData("<{0}:SaveElementScroll runat=\"server\"></{0}:SaveElementScroll>"),
    DefaultProperty("TargetControl")
    ]
    public class SaveElementScroll : Control
    {
        #region Properties

        [Category("Behavior"), Description("The ClientID of the control to maintain scrollposition of"), DefaultValue("")]
        public string TargetControl
        {
            get
            {
                // ViewState keeps the ID across postbacks; an unset entry comes back null, so the
                // getter returns an empty string instead.
                string targetControlID = (string)ViewState["TargetControl"];
                if (targetControlID != null)
                {
                    return targetControlID;
                }
                return string.Empty;
            }
            set
            {
                ViewState["TargetControl"] = value;
            }
        }

        #endregion

        protected override void OnPreRender(EventArgs e)
        {
            //The position of the target object - will return 0 on the first request
            string x = Context.Request["__" + this.TargetControl + "ScrollPosX"] == null ? "0" : Context.Request["__" + this.TargetControl + "ScrollPosX"];
            string y = Context.Request["__" + this.TargetControl + "ScrollPosY"] == null ? "0" : Context.Request["__" + this.TargetControl + "ScrollPosY"];

            // Writing the posted values back as hidden fields carries them into the next response,
            // so a posted Y of 120 is rendered again as 120.
            Page.RegisterHiddenField("__" + this.TargetControl + "ScrollPosX", x);
            Page.RegisterHiddenField("__" + this.TargetControl + "ScrollPosY", y);

            //Reference the javascript file
            if (!Page.IsClientScriptBlockRegistered("SaveElementScroll"))
            {
                const string path = "<script type=\"text/javascript\" src=\"BetterImageProcessor.ashx?js=ses\"></script>";
                // The key check emits the script reference only once per page, even when several
                // instances are on it.
                Page.RegisterClientScriptBlock("SaveElementScroll", path);
            }

            //register the javascript
            string startup = "\r\n<script type=\"text/javascript\">\r\n<!--\r\n    var " + this.ClientID + " = new SSE('" + this.TargetControl + "');\r\n//-->\r\n</script>";
            // Keyed by ClientID, so each instance registers its own script, which declares a
            // variable named after the ClientID and builds an SSE with the target ID.
            Page.RegisterStartupScript(this.ClientID, startup);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            //Control must be inside <FORM runat="server" />
            Page.VerifyRenderingInServerForm(this);
            // The check above throws unless the control is inside a server-side form, which the
            // hidden fields need in order to post back.
            base.Render(writer);
        }
    }
}

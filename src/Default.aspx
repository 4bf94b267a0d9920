<%@ Page Language="C#" %>
<script runat="server">
	// The start: opens Bill Type Setup as the user's main window.
	protected void Page_Load(object sender, EventArgs e)
	{
		Welririx.UI.Web.AppletHost.Launch(this, "Welririx.Billing.ManageBillTypeApplet");
	}
</script>

<%@ Page Language="C#" %>
<script runat="server">
    // The CA type comes from the query string (?CAType=n), else from the appSetting CAType.
    protected void Page_Init(object sender, EventArgs e)
    {
        string caType = Request.QueryString["CAType"];
        if (string.IsNullOrEmpty(caType))
        {
            caType = System.Configuration.ConfigurationManager.AppSettings["CAType"];
        }
        Ca.CAType = Convert.ToInt32(caType);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (IsPostBack)
        {
            NorvoBex.SignProperty s = Ca.SignInfo;
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("OrgData: " + s.OrgData);
            sb.AppendLine("CN: " + s.CN);
            sb.AppendLine("SN: " + s.SN);
            sb.AppendLine("DeviceNum: " + s.DeviceNum);
            sb.AppendLine("PublicKey: " + s.PublicKey);
            sb.AppendLine("EPublicKey: " + s.EPublicKey);
            sb.AppendLine("YXQ: " + s.YXQ);
            sb.AppendLine("CK: " + s.CK);
            sb.AppendLine("DS: " + s.DS);
            sb.AppendLine("QZ: " + s.QZ);
            sb.AppendLine("IsVaildate: " + s.IsVaildate());
            Result.Text = Server.HtmlEncode(sb.ToString());
        }
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>EpCa example</title>
</head>
<body>
    <form id="form1" runat="server">
        <nb:EpCa ID="Ca" runat="server" />
        <asp:Button ID="Submit" runat="server" Text="Submit" />
        <pre><asp:Literal ID="Result" runat="server" /></pre>
    </form>
</body>
</html>

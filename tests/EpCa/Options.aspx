<%@ Page Language="C#" %>
<%-- Test page (served beside a copy of 002_NorvoBex/example): the example's EpCa with the install
     check and both lock readers switched on, CAType from the query string. --%>
<script runat="server">
    protected void Page_Init(object sender, EventArgs e)
    {
        Ca.CAType = Convert.ToInt32(Request.QueryString["CAType"]);
        Ca.InstallCheck = true;
        Ca.UseWhite = true;
        Ca.UseBlue = true;
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>EpCa options</title>
</head>
<body>
    <form id="form1" runat="server">
        <nb:EpCa ID="Ca" runat="server" />
    </form>
</body>
</html>

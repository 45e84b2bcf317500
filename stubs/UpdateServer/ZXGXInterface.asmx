<%@ WebService Language="C#" Class="ZXGXInterface" %>
// Stand-in for the update server's SOAP web service ZXGXInterface (namespace http://alvorio.com.cn/),
// which the updater 003_UpdateApplication calls through Reference.cs. It answers only what the updater
// calls: CheckNetWork, GetPackageList and DownLoadPackage, from the package files in packages/ and the
// index packages/index.xml:
//   <Packages><Package RowGuid="..." Version="1.1" XiaQu="..." Type="..." File="app-1.1.zip" /></Packages>
// GetPackageList answers the index entries newer than the asked Version for that XiaQu and Type, with
// Size and MD5 (hex) of the file added. Served by ../serve.sh.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;

[System.Xml.Serialization.XmlRoot(Namespace = "http://alvorio.com.cn/")]
public class EncrySoapHeader : SoapHeader
{
    public string SoftName;
    public string ValidateCode;
    public string PublicCert;
}

[WebService(Namespace = "http://alvorio.com.cn/")]
[WebServiceBinding(Name = "ZXGXInterfaceSoap", Namespace = "http://alvorio.com.cn/")]
public class ZXGXInterface : WebService
{
    public EncrySoapHeader EncrySoapHeaderValue;

    [WebMethod]
    public string CheckNetWork()
    {
        return "OK";
    }

    [WebMethod]
    [SoapHeader("EncrySoapHeaderValue")]
    public string GetPackageList(string Version, string XiaQu, string Type)
    {
        XmlDocument list = new XmlDocument();
        list.LoadXml("<Packages/>");
        foreach (XmlElement package in ReadIndex().DocumentElement.SelectNodes("Package"))
        {
            if (package.GetAttribute("XiaQu") != XiaQu || package.GetAttribute("Type") != Type
                || new System.Version(package.GetAttribute("Version")) <= new System.Version(Version))
                continue;
            byte[] bytes = File.ReadAllBytes(PackageFile(package));
            XmlElement entry = (XmlElement)list.ImportNode(package, false);
            entry.SetAttribute("Size", bytes.Length.ToString());
            entry.SetAttribute("MD5", BitConverter.ToString(MD5.Create().ComputeHash(bytes)).Replace("-", ""));
            list.DocumentElement.AppendChild(entry);
        }
        return list.OuterXml;
    }

    [WebMethod]
    [SoapHeader("EncrySoapHeaderValue")]
    [return: System.Xml.Serialization.XmlElement(DataType = "base64Binary")]
    public byte[] DownLoadPackage(int BatchSize, int index, string RowGuid)
    {
        foreach (XmlElement package in ReadIndex().DocumentElement.SelectNodes("Package"))
        {
            if (package.GetAttribute("RowGuid") == RowGuid)
                return ReadChunk(PackageFile(package), BatchSize, index);
        }
        throw new ArgumentException("no package " + RowGuid);
    }

    private byte[] ReadChunk(string path, int batchSize, int index)
    {
        using (FileStream file = File.OpenRead(path))
        {
            long start = Math.Min((long)index * batchSize, file.Length);
            byte[] chunk = new byte[Math.Min(batchSize, file.Length - start)];
            file.Position = start;
            int read = 0;
            while (read < chunk.Length)
                read += file.Read(chunk, read, chunk.Length - read);
            return chunk;
        }
    }

    private XmlDocument ReadIndex()
    {
        XmlDocument index = new XmlDocument();
        index.Load(Server.MapPath("packages/index.xml"));
        return index;
    }

    private string PackageFile(XmlElement package)
    {
        return Path.Combine(Server.MapPath("packages"), package.GetAttribute("File"));
    }
}

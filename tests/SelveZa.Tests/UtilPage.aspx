<%@ Page Language="C#" %>
<%@ Import Namespace="SelveZa.util" %>
<%-- Copied by UtilTests into web/t_util/: runs the request-bound helpers inside a real request;
     ValdevelTests has it reload the action-cache settings. --%>
<%
switch (Request.QueryString["t"])
{
    case "req":
        UTool.setAttSession("k", "v");
        string kept = UTool.getAttSession("k") + "";
        UTool.removeSession("k");
        Response.Write(string.Join("|", UTool.getRequestValue("a"), UTool.getRequestInt("n"), UTool.getRequesturlParam(), UTool.getURL(),
            kept, UTool.getAttSession("k") == null, UTool.getValueByConfig("DbDefault"), UTool.MapPath("x.txt"), UTool.MapPaths("d/x.txt")));
        break;
    case "path":
        Response.Write(string.Join("|", YFileLocal.FileExists("/t_util/f/a.txt"), YFileLocal.GetFileSize("/t_util/f/a.txt"),
            YFileLocal.MoveDirectory("/t_util/f", "/t_util/g"), YFileLocal.FileExists("/t_util/g/a.txt")));
        YFileLocal.DeleteContentPic("<IMG src='/t_util/g/p.png'><img src=\"/other/p.png\">", "/t_util/");
        YFileLocal.DeleteContentPic("<img src='/t_util/g/../gk.png'>", "/t_util/g/");
        Response.Write("|" + YFileLocal.FileExists("/t_util/g/p.png") + "|" + YFileLocal.FileExists("/t_util/gk.png") + "|" + YFileLocal.DeleteDirectory("/t_util/g"));
        break;
    case "zip":
        YFileLocal.WebOutFile(Context, Encoding.Default.GetBytes(StringZip.JiaMi("压缩的字节")), false, true);
        break;
    case "img":
        YFileLocal.DeleteUpFile("/t_util/up/a.jpg");
        YFileLocal.WebOutFile(Context, Server.MapPath("up/b.jpg"));
        break;
    case "acache":
        SelveZa.valdevel.ActionCacheManager.checkEd();
        break;
}
%>

<%@ Page Language="C#" Inherits="SelveZa.net.YtHttp.PageAction" %>

// Stands in for the map provider's coordinate-conversion web service (ag/coord/convert) that
// SelveZa.util.GpsUtil.BaToGps calls (setting GpsConvertUrl). Request: GET or POST
// ?from=&to=4&x=<longitude>&y=<latitude>, from 0 = GPS (WGS-84) or 2 = GCJ-02, to 4 = BD-09.
// Answer: {"error":0,"x":"<Base64 of the longitude>","y":"<Base64 of the latitude>"}, {"error":1}
// for what it cannot convert. Converts with SelveZa.util.DistanceHelper.
// Run: mono GpsService.exe <port>   (listens on 127.0.0.1 only, until killed)
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Net;
using System.Text;
using SelveZa.util;

class GpsService
{
    static void Main(string[] args)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
        listener.Start();
        while (true)
        {
            HttpListenerContext c = listener.GetContext();
            byte[] b = Encoding.UTF8.GetBytes(Answer(c.Request.QueryString));
            c.Response.ContentType = "application/json";
            c.Response.OutputStream.Write(b, 0, b.Length);
            c.Response.Close();
        }
    }

    static string Answer(NameValueCollection q)
    {
        double x, y;
        if (q["to"] != "4" || !double.TryParse(q["x"], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
            || !double.TryParse(q["y"], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
            return "{\"error\":1}";
        double[] latLon;
        if (q["from"] == "0") latLon = DistanceHelper.wgs2bd(y, x);
        else if (q["from"] == "2") latLon = DistanceHelper.gcj2bd(y, x);
        else return "{\"error\":1}";
        return "{\"error\":0,\"x\":\"" + Base64(latLon[1]) + "\",\"y\":\"" + Base64(latLon[0]) + "\"}";
    }

    static string Base64(double d)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(d.ToString("R", CultureInfo.InvariantCulture)));
    }
}

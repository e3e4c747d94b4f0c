/*
 * Converts coordinates between the WGS-84, GCJ-02 and BD-09 systems, and computes great-circle
 * distances and search boxes. wgs2gcj adds polynomial-and-sine offsets from transformLat and
 * transformLon, then scales them to degrees with ellipsoid radii built from a and ee. wgs2bd
 * chains that result into gcj2bd, and bd2gcj goes back from BD-09 to GCJ-02. The coordinate
 * methods take and return latitude first, while FindNeighPosition and GetDistance work on a sphere
 * in kilometres.
 */
using System;

namespace SelveZa.util
{
    /// <summary>
    /// 距离帮助类
    /// </summary>
    public class DistanceHelper
    {
        static double pi = 3.14159265358979324;
        static double a = 6378245.0;  //地图的长半轴 (北京地区，或加偏移量的，需要是此)
        /// <summary>
        /// Used as the squared eccentricity e² in 1 - e²·sin²(lat) inside wgs2gcj.
        /// </summary>
        static double ee = 0.00669342162296594323; //地图的 扁率
        /// <summary>
        /// WGS-84 to GCJ-02
        /// </summary>
        /// <param name="lat">WGS-84坐标（纬度）</param>
        /// <param name="lon">WGS-84坐标（经度）</param>
        /// <returns>数组：0 GCJ-02 坐标（纬度） 1 GCJ-02 坐标（经度）</returns>
        public static double[] wgs2gcj(double lat, double lon)
        {
            // The offsets are measured from longitude 105 and latitude 35. The longitude offset is
            // passed first, into the parameter named lat.
            double dLat = transformLat(lon - 105.0, lat - 35.0);
            double dLon = transformLon(lon - 105.0, lat - 35.0);
            double radLat = lat / 180.0 * pi;
            double magic = Math.Sin(radLat);
            magic = 1 - ee * magic * magic;
            double sqrtMagic = Math.Sqrt(magic);
            // magic * sqrtMagic is (1 - e²sin²φ)^1.5, so a(1 - e²) divided by it is the meridian
            // radius of curvature. Dividing the offset by that radius times pi/180 turns it into
            // degrees of latitude.
            dLat = (dLat * 180.0) / ((a * (1 - ee)) / (magic * sqrtMagic) * pi);
            // a / sqrtMagic is the prime-vertical radius; multiplied by cos(lat) it becomes the
            // radius of the parallel, which converts the longitude offset to degrees.
            dLon = (dLon * 180.0) / (a / sqrtMagic * Math.Cos(radLat) * pi);
            double mgLat = lat + dLat;
            double mgLon = lon + dLon;
            double[] res = new double[2] { mgLat, mgLon };
            return res;
        }

        public static double[] wgs2bd(double lat, double lon)
        {
            double[] arr = wgs2gcj(lat,lon);
            double[] arrb=gcj2bd(arr[0],arr[1]);
            return arrb;
        }


        public static double[] gcj2bd(double lat,double lon)
        {
            double x = lon, y = lat;
            double x_pi = DistanceHelper.x_pi;

            // Works in polar form: z is the distance from the origin and theta the angle. Each is
            // nudged by a small term at x_pi frequency before the fixed 0.0065/0.006 shift is
            // added.
            double z = Math.Sqrt(x * x + y * y) + 0.00002 * Math.Sin(y * x_pi);

            double theta = Math.Atan2(y, x) + 0.000003 * Math.Cos(x * x_pi);

            double bd_lon = z * Math.Cos(theta) + 0.0065;
            double bd_lat = z * Math.Sin(theta) + 0.006;
            return new double[] { bd_lat, bd_lon };
        }

        public static double[] bd2gcj(double lat,double lon )
        {
            // Removes the fixed shift first, then subtracts the same nudges. Because the nudges
            // are evaluated at the shifted point, bd2gcj(gcj2bd(p)) gives p back only
            // approximately.
            double x = lon - 0.0065, y = lat - 0.006;
            double x_pi = DistanceHelper.x_pi;

            double z = Math.Sqrt(x * x + y * y) - 0.00002 * Math.Sin(y * x_pi);
            double theta = Math.Atan2(y, x) - 0.000003 * Math.Cos(x * x_pi);
            double gg_lon = z * Math.Cos(theta);
            double gg_lat = z * Math.Sin(theta);
            return new double[] { gg_lat, gg_lon };
        }

        /// <summary>
        /// Equals 3000 times pi/180. It is declared after the methods, but as a static initializer
        /// it is set before any of them can run.
        /// </summary>
        public static double x_pi = 3.14159265358979324 * 3000.0 / 180.0;

        static double transformLat(double lat, double lon)
        {
            // In this body, lat holds the longitude offset and lon the latitude offset, as wgs2gcj
            // passes them.
            double ret = (-100.0) + 2.0 * lat + 3.0 * lon + 0.2 * lon * lon + 0.1 * lat * lon + 0.2 * Math.Sqrt(Math.Abs(lat));
            ret += (20.0 * Math.Sin(6.0 * lat * pi) + 20.0 * Math.Sin(2.0 * lat * pi)) * 2.0 / 3.0;
            ret += (20.0 * Math.Sin(lon * pi) + 40.0 * Math.Sin(lon / 3.0 * pi)) * 2.0 / 3.0;
            ret += (160.0 * Math.Sin(lon / 12.0 * pi) + 320 * Math.Sin(lon * pi / 30.0)) * 2.0 / 3.0;
            return ret;
        }

        /// <summary>
        /// Transform the coordinates of longitude 
        /// 转换经度的坐标
        /// </summary>
        /// <param name="lat">wgs-纬度</param>
        /// <param name="lon">wgs-经度</param>
        /// <returns></returns>
        static double transformLon(double lat, double lon)
        {
            // Uses the same argument order as transformLat; wgs2gcj treats the result as a length
            // and scales it into degrees of longitude.
            double ret = 300.0 + lat + 2.0 * lon + 0.1 * lat * lat + 0.1 * lat * lon + 0.1 * Math.Sqrt(Math.Abs(lat));
            ret += (20.0 * Math.Sin(6.0 * lat * pi) + 20.0 * Math.Sin(2.0 * lat * pi)) * 2.0 / 3.0;
            ret += (20.0 * Math.Sin(lat * pi) + 40.0 * Math.Sin(lat / 3.0 * pi)) * 2.0 / 3.0;
            ret += (150.0 * Math.Sin(lat / 12.0 * pi) + 300.0 * Math.Sin(lat / 30.0 * pi)) * 2.0 / 3.0;
            return ret;
        }


        /// <summary>
        /// 求指定距离的相邻点坐标
        /// </summary>
        /// <param name="longitude"></param>
        /// <param name="latitude"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        public static PositionModel FindNeighPosition(double longitude, double latitude, double distance)
        {
            //earth’s radius (km)
            double R = 6378.137;
            //distance (km)
            double d = distance;
            // The longitude half-width widens by 1/cos(latitude) because meridians converge. For
            // 10 km, latitude 60 gives about 0.18 degrees, versus about 0.09 at the equator.
            double dlon = 2 * Math.Asin(Math.Sin(d / (2 * R)) / Math.Cos(latitude * Math.PI / 180));
            dlon = dlon * 180 / Math.PI;
            // The latitude half-width is the arc angle d/R, which for 10 km is about 0.0898
            // degrees.
            double dlat = d / R;
            dlat = dlat * 180 / Math.PI;
            double minlat = latitude - dlat;
            double maxlat = latitude + dlat;
            double minlon = longitude - dlon;
            double maxlon = longitude + dlon;
            return new PositionModel() { MinLat = minlat, MaxLat = maxlat, MinLng = minlon, MaxLng = maxlon };
        }

        /// <summary>
        /// 求两点之间的距离
        /// </summary>
        /// <param name="lat1"></param>
        /// <param name="lng1"></param>
        /// <param name="lat2"></param>
        /// <param name="lng2"></param>
        /// <returns></returns>
        public static double GetDistance(double lat1, double lng1, double lat2, double lng2)
        {
            // This radius is in metres, unlike the kilometres in FindNeighPosition, so the result
            // is divided by 1000 to return kilometres.
            double R = 6378137; // 地球半径(m)
            var radLat1 = Rad(lat1);
            var radLng1 = Rad(lng1);
            var radLat2 = Rad(lat2);
            var radLng2 = Rad(lng2);
            // These locals hide the static field a for the rest of the method; they hold the
            // latitude and longitude differences in radians.
            var a = radLat1 - radLat2;
            var b = radLng1 - radLng2;
            // Haversine form. Two points one degree apart on a meridian give 2·asin(sin(0.5°)) =
            // 0.017453 rad, about 111319 m, returned as about 111.32 km.
            var result =
                2*
                Math.Asin(
                    Math.Sqrt(Math.Pow(Math.Sin(a/2), 2) + Math.Cos(radLat1)*Math.Cos(radLat2)*Math.Pow(Math.Sin(b/2), 2))
                    ) * R;
            return result / 1000;
        }

        private static double Rad(double d)
        {
            return (double)d * Math.PI / 180.0;
        }
    }
}

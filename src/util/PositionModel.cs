/*
 * Holds a latitude and longitude range as minimum and maximum bounds, with no check between them.
 */
namespace SelveZa.util
{
    public class PositionModel
    {
        public double MinLat { get; set; }
        public double MaxLat { get; set; }
        public double MinLng { get; set; }
        public double MaxLng { get; set; }
    }
}

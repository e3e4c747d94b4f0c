/*
 * Plain record with no mapping attributes: an id, a type number, titles, remark, image, URL and
 * two dates, then four string, four integer and two double slots; these counts equal the 4, 4 and
 * 2 that QTable's strf, intf and numf hints state.
 */
using System;
using SelveZa.db;

namespace SelveZa.orm
{
    public class QInfo
    {
        public Int32 id { get; set; }
       public Int32 qtype { get; set; }
       public string qkeyid { get; set; }
       public string qtitle { get; set; }
       public string qftitle { get; set; }
       public string qremark { get; set; }
       public string qimg { get; set; }
       public string qurl { get; set; }
       public DateTime qdate { get; set; }
       public DateTime qcreatedate { get; set; }

       public string qtags1 { get; set; }
       public string qtags2 { get; set; }
       public string qtags3 { get; set; }
       public string qtags4 { get; set; }


       public int qtagi1 { get; set; }
       public int qtagi2 { get; set; }
       public int qtagi3 { get; set; }
       public int qtagi4 { get; set; }
       public double qtagd1 { get; set; }
       public double qtagd2 { get; set; }




        
    }
}

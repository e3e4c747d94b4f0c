/*
 * Exposes DataAdapter's protected Fill to load one DataTable from a data reader with paging.
 */
using System.Data;
using System.Data.Common;

namespace SelveZa.db
{
    public class YDataAdapter : DataAdapter
    {
        public int FillDataTable(DataTable dataTables, IDataReader dataReader, int startRecord, int maxRecords)
        {
            return Fill(new DataTable[] { dataTables }, dataReader, startRecord, maxRecords);
        }
    }
}

// Stand-in for FastSerializer, which no package registry serves: only the members Releaser calls (DataSet/DataTable as XML with schema).
using System.Data;
using System.IO;

namespace FastSerializer
{
    public static class AdoNetHelper
    {
        public static byte[] SerializeDataSet(DataSet dataSet)
        {
            using (var stream = new MemoryStream())
            {
                dataSet.WriteXml(stream, XmlWriteMode.WriteSchema);
                return stream.ToArray();
            }
        }

        public static byte[] SerializeDataTable(DataTable dataTable)
        {
            using (var stream = new MemoryStream())
            {
                dataTable.WriteXml(stream, XmlWriteMode.WriteSchema);
                return stream.ToArray();
            }
        }

        public static DataSet DeserializeDataSet(byte[] bytes)
        {
            var dataSet = new DataSet();
            using (var stream = new MemoryStream(bytes))
            {
                dataSet.ReadXml(stream, XmlReadMode.ReadSchema);
            }
            return dataSet;
        }

        public static DataTable DeserializeDataTable(byte[] bytes)
        {
            var dataTable = new DataTable();
            using (var stream = new MemoryStream(bytes))
            {
                dataTable.ReadXml(stream);
            }
            return dataTable;
        }
    }
}

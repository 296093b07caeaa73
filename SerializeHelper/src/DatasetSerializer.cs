using System.Data;
using FastSerializer;

namespace SerializeHelper
{
    public static class DatasetSerializer
    {
        /// <summary>
        /// Serializes a dataset to a binary byte array.
        /// <para>Take a look into <see cref="AdoNetHelper"/> for more details.</para>
        /// </summary>
        /// <param name="dataSet"></param>
        /// <returns></returns>
        public static byte[] SerializeToBinaryByteArray(this DataSet dataSet)
        {
            return AdoNetHelper.SerializeDataSet(dataSet);
        }

        /// <summary>
        /// Serializes a datatable to a binary byte array.
        /// <para>Take a look into <see cref="AdoNetHelper"/> for more details.</para>
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        public static byte[] SerializeToBinaryByteArray(this DataTable dataTable)
        {
            return AdoNetHelper.SerializeDataTable(dataTable);
        }

        /// <summary>
        /// Deserializes a serialized binary dataset to a dataset.
        /// <para>Take a look into <see cref="AdoNetHelper"/> for more details.</para>
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static DataSet DeserializeToDataSet(this byte[] bytes)
        {
            return AdoNetHelper.DeserializeDataSet(bytes);
        }

        /// <summary>
        /// Deserializes a serialized binary datatable to a datatable.
        /// <para>Take a look into <see cref="AdoNetHelper"/> for more details.</para>
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static DataTable DeserializeToDataTable(this byte[] bytes)
        {
            return AdoNetHelper.DeserializeDataTable(bytes);
        }
    }
}

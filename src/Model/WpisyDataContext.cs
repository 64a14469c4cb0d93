/*
 * A LINQ to SQL context for the Wpisy database that exposes its Wpis rows as a table for queries
 * and inserts.
 */
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace Model
{
    [Database(Name = "Wpisy")]
    public class WpisyDataContext : DataContext

    {
        /// <summary>
        /// The first three constructors reuse this one static attribute mapping source; the last
        /// two take a caller-supplied one.
        /// </summary>
        static MappingSource mappingSource = new AttributeMappingSource();

		/// <summary>
		/// The connection string is read from application settings.
		/// </summary>
		public WpisyDataContext() :
			base(Properties.Settings.Default.WpisyConnectionString, mappingSource)
		{ }
		public WpisyDataContext(string connection) : 
			base(connection, mappingSource)
		{ }
		public WpisyDataContext(IDbConnection connection) : 
			base(connection, mappingSource)
		{ }
		public WpisyDataContext(string connection, MappingSource mappingSource) : 
			base(connection, mappingSource)
		{ }
        public WpisyDataContext(IDbConnection connection, MappingSource mappingSource) :
			base(connection, mappingSource)
		{ }

		public Table<Wpis> Wpis
		{
			get
			{
				return this.GetTable<Wpis>();
			}
		}
	}
}

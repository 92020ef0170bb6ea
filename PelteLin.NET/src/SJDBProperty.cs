using log4net;
using System;
using System.Data.SqlClient;
using System.Reflection;

namespace PelteLin.NET
{
	/// <summary>
	/// Data about one DB connection: reaches SQL Server through System.Data.SqlClient.
	/// </summary>
	public class SJDBProperty
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private String fName;
		private String fConnectionString;

		public SJDBProperty(String sName, String sConnectionString)
		{
			fName = sName;
			fConnectionString = sConnectionString;
		}

		/// <summary> a new query on this connection </summary>
		public virtual SJQuery SJQuery
		{
			get { return new SJQuery(this); }
		}

		/// <summary> a new, closed connection </summary>
		public virtual SqlConnection getConnection()
		{
			return new SqlConnection(fConnectionString);
		}

		/// <summary> The named column of the first row that sql returns, as int; 0 without a row </summary>
		public virtual int getInt(String sql, String sColumn)
		{
			int iRanz = 0;
			SJQuery ds = SJQuery;
			try
			{
				ds.SQL = sql;
				ds.open();
				if (ds.ResultSet.Read() && !ds.ResultSet.IsDBNull(ds.ResultSet.GetOrdinal(sColumn)))
				{
					iRanz = Convert.ToInt32(ds.ResultSet[sColumn]);
				}
			}
			finally
			{
				ds.setFree();
			}
			return iRanz;
		}

		/// <summary> Runs a statement that returns no rows </summary>
		public virtual bool execQuery(String sql)
		{
			bool bRanz = true;
			SqlConnection cnn = getConnection();
			try
			{
				cnn.Open();
				new SqlCommand(sql, cnn).ExecuteNonQuery();
			}
			catch (Exception e)
			{
				log.Error("Error in SJDBProperty.execQuery: '" + sql + "'", e);
				bRanz = false;
			}
			finally
			{
				cnn.Close();
			}
			return bRanz;
		}
	}
}

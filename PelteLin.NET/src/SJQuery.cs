using System;
using System.Data.SqlClient;

namespace PelteLin.NET
{
	/// <summary>
	/// One query on the connection of an SJDBProperty: open() runs SQL, ResultSet reads its rows, and
	/// setFree() closes them.
	/// </summary>
	public class SJQuery
	{
		private SJDBProperty fDbp;
		private String fSQL = "";
		private SqlConnection fConnection;
		private SqlDataReader fResultSet;

		public SJQuery(SJDBProperty dbp)
		{
			fDbp = dbp;
		}

		public virtual String SQL
		{
			get { return fSQL; }
			set { fSQL = value; }
		}

		public virtual SqlDataReader ResultSet
		{
			get { return fResultSet; }
		}

		public virtual void open()
		{
			setFree();
			fConnection = fDbp.getConnection();
			fConnection.Open();
			fResultSet = new SqlCommand(fSQL, fConnection).ExecuteReader();
		}

		public virtual void setFree()
		{
			if (fResultSet != null)
				fResultSet.Close();
			if (fConnection != null)
				fConnection.Close();
			fResultSet = null;
			fConnection = null;
		}
	}
}

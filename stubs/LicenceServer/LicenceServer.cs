// Stand-in for the licence activation server (WSWorker, which makes the licence keys) and the types it takes,
// written for this project from its callers. It is a licence server's stand-in: it never makes a key and always
// refuses, with MAXTRIESREACHED when the activation asked for (found in tblWASActivation through DataWorker's SQL
// on the "AS3" connection) has used up its tries, else with ACTIVATIONREFUSED.
using System;
using System.Configuration;
using System.Data.SqlClient;

namespace LpWeb
{
	public enum AdvActivationError
	{
		NOERROR = 0,
		MAXTRIESREACHED = 1,
		ACTIVATIONREFUSED = 2
	}

	public enum AdvRequestTypes
	{
		art_ManualActivation = 1
	}

	/// <summary> The keys string holds key;expiry pairs: MAXVALUE is the length of one pair </summary>
	public enum LPKeyTuple
	{
		MAXVALUE = 2
	}

	/// <summary> Parts of a hidden key; the stand-in holds none of it </summary>
	public class ManualActivation
	{
		public static string sKey1 = "";
		public static string sKey3 = "";
	}

	public class LPAdvRequest
	{
		public string Customername { get; set; }
		public string EMailAdr { get; set; }
		public string EntryKey { get; set; }
		public string InstCodes { get; set; }
		public string Ticket { get; set; }
		public string LPVersion { get; set; }
		public string OEMName { get; set; }
		public string Projectname { get; set; }
		public string Modulename { get; set; }
		public int Requesttype { get; set; }
		public string Reseller { get; set; }
		public string AppVersion { get; set; }
	}

	public class LPAdvResult
	{
		public int Returncode { get; set; }
		public string Keys { get; set; }
		public string Ack { get; set; }
	}

	public class DataWorker
	{
		public enum ActivationDbTypes
		{
			WASAct
		}

		/// <summary> The select of the activation of that project, module and entry key </summary>
		public static string getSQLforActivation(string projectId, string moduleId, string entryKey, int dbType)
		{
			return "select * from tblWASActivation where Projectname = '" + Quote(projectId) + "' and ModuleID = '" + Quote(moduleId) + "' and EntryKey = '" + Quote(entryKey) + "'";
		}

		private static string Quote(string value)
		{
			return (value ?? "").Replace("'", "''");
		}
	}

	public class WSWorker
	{
		public LPAdvResult AdvActivateModule(LPAdvRequest request, string ip)
		{
			LPAdvResult result = new LPAdvResult { Returncode = (int)AdvActivationError.ACTIVATIONREFUSED, Keys = "", Ack = "" };
			string sql = DataWorker.getSQLforActivation(request.Projectname, request.Modulename, request.EntryKey, (int)DataWorker.ActivationDbTypes.WASAct)
				.Replace("select *", "select Tries, MaxTries");
			using (SqlConnection connection = new SqlConnection(ConfigurationManager.ConnectionStrings["AS3"].ConnectionString))
			{
				connection.Open();
				using (SqlDataReader reader = new SqlCommand(sql, connection).ExecuteReader())
				{
					if (reader.Read() && !reader.IsDBNull(0) && !reader.IsDBNull(1) && reader.GetInt32(0) >= reader.GetInt32(1))
						result.Returncode = (int)AdvActivationError.MAXTRIESREACHED;
				}
			}
			return result;
		}

		public int Acknowledge(string ip, string ticket, string ack, bool isManual)
		{
			return (int)AdvActivationError.ACTIVATIONREFUSED;
		}
	}
}

/*
 * Exposes web methods that read and update slide state in a Jet database file, keyed by ClassID.
 * Each method opens its own connection from the shared connection string, runs one parameterized
 * command and closes the connection on every path. GetSlideData returns a SlideData struct that is
 * zero-filled when no row matches, and SetSlideData writes the same three values back by ClassID.
 */
namespace SlideWebService
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Web;
	using System.Web.Services;

	using System.Data.OleDb;

	public class SlideWebServer : System.Web.Services.WebService
	{

		public SlideWebServer()
		{
			//CODEGEN: This call is required by the ASP.NET Web Services Designer
			InitializeComponent();
		}

		const string ConnStr = "Provider=Microsoft.Jet.OLEDB.4.0;" +
			"Data Source=C:\\InetPub\\Slide.mdb";

		private IContainer components = null;

		private void InitializeComponent()
		{
		}

		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		[WebMethod]
		public SlideData GetSlideData(int ClassID) 
		{
			SlideData result;

			OleDbConnection conn = new OleDbConnection(ConnStr);
			conn.Open();
			
			string q = "select * from SlideData where ClassID = ?";
			OleDbCommand cmd = new OleDbCommand(q,conn);
			cmd.Parameters.Add("@p1", OleDbType.Integer).Value = ClassID;

			OleDbDataReader reader;
			// If ExecuteReader throws, there is no reader to close, so the connection is closed
			// here before rethrowing; the finally below covers only the read.
			try { reader = cmd.ExecuteReader(); } catch { conn.Close(); throw; }
			try
			{
				if(reader.Read())
				{
					// Ordinals start at 1 and skip column 0 of the select *, so these values
					// depend on the table's column order.
					result.ID = reader.GetInt32(1);
					result.PageNum = reader.GetInt32(2);
					result.Type = reader.GetInt32(3);
				}
				else
				{
					// A missing ClassID and a stored all-zero row give the same result.
					result.ID = 0;
					result.PageNum = 0;
					result.Type = 0;
				}
			}
			finally
			{
				reader.Close();
				conn.Close();
			}
			return result;
		}

		[WebMethod]
		public void SetSlideData(int ID, int PageNum, int Type, int ClassID) 
		{
			OleDbConnection conn = new OleDbConnection(ConnStr);
			conn.Open();
			
			string q = "update SlideData SET SlideID = ? , PageNum = ? , FileType = ? where ClassID = ? ";
			OleDbCommand cmd = new OleDbCommand(q,conn);

			// OLE DB binds ? placeholders by position, not by name, so these Add calls must stay
			// in the same order as the placeholders in the query.
			cmd.Parameters.Add("@p1", OleDbType.Integer).Value = ID;
			cmd.Parameters.Add("@p2", OleDbType.Integer).Value = PageNum;
			cmd.Parameters.Add("@p3", OleDbType.Integer).Value = Type;
			cmd.Parameters.Add("@p4", OleDbType.Integer).Value = ClassID;
			
			try { cmd.ExecuteReader().Close(); }
			finally { conn.Close(); }
		}

		public struct SlideData
		{
			public int PageNum;
			public int ID;
			public int Type;
		}

		[WebMethod]
		public string HelloWorld()
		{
			return "Hello World";
		}
	}
}

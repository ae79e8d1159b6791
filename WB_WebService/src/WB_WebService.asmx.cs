/*
 * Exposes a shared whiteboard as SOAP web methods backed by a Jet database, with boards in
 * WBInfor, uploaded images in wbFigure and drawing strokes in WBContent. Clients create a board
 * with IntializeWB, join it with JoinWB, then poll. UpdateWB, getNewFigure and UpdateWBMsg each
 * take the last position or ID the caller has seen and return only newer data, putting -1 in the
 * ID field when nothing is new. Each method creates its own connection, so the only state shared
 * between requests is the static board-ID counter.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.Services;
using System.Data.OleDb;

namespace WB_WebService
{
	/// <summary>
	/// Summary description for WB_Server.
	/// </summary>
	public class WB_Server : System.Web.Services.WebService
	{
		/// <summary>
		/// Board summary returned by UpdateWB; a single entry with wbID -1 means there are no new
		/// boards.
		/// </summary>
		public struct WBInfor_Struct 
		{
			public int wbID;
			public string activator;
			public string wbName;
		};
	
		/// <summary>
		/// A figureIndex of -1 means there is no new figure, and image is then left null.
		/// </summary>
		public struct WBFigure_Struct 
		{
			public int figureIndex;
			public byte[] image;
		};

		/// <summary>
		/// The arrays are parallel: entry i of each describes the same stroke row, and wbMsgID is
		/// -1 when no rows were found.
		/// </summary>
		public struct WB_Struct 
		{
			public int wbMsgID;
			public byte[][] recData;
			public byte[][] recCol;
			public int[] width;
			public bool[] erase;
			public string[] guid;
		};

		const string ConnStr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\InetPub\\wb.mdb";
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Next board ID to hand out, shared by all requests in the process; 0 means not yet
		/// seeded, so IntializeWB reloads it from the highest stored wbID.
		/// </summary>
		private static int nextWBID=0;

		public WB_Server()
		{
			InitializeComponent();
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components stays null for this class because InitializeComponent assigns nothing, so
			// only the base disposal runs.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);		
		}
		
		#endregion

		[WebMethod]
		public int IntializeWB(string activator,string wbName)
		{
			OleDbConnection cn=new OleDbConnection(ConnStr);
			cn.Open();
			// After a restart or Reset the numbers go on from the highest board already stored.
			if(nextWBID==0)
			{
				object maxID=new OleDbCommand("SELECT MAX(wbID) FROM WBInfor",cn).ExecuteScalar();
				// CompareExchange stores the seed only while the counter is still 0, so concurrent
				// seeders don't overwrite each other or an already advanced counter; an empty
				// table yields DBNull and seeds 0.
				System.Threading.Interlocked.CompareExchange(ref nextWBID,maxID is DBNull?0:Convert.ToInt32(maxID),0);
			}
			// Increment returns the new value, so with MAX(wbID) = 7 the first new board gets 8.
			int wbID=System.Threading.Interlocked.Increment(ref nextWBID);
			string sql="Insert INTO WBInfor (wbID,activator,wbName,memberList) VALUES ("+wbID+",@activator,@wbName,@memberList)";
			
			OleDbCommand cmd=new OleDbCommand(sql,cn);
			// OleDb binds parameters by position, not by name, so these Adds must stay in the
			// order the placeholders appear in the SQL.
			cmd.Parameters.Add("@activator",OleDbType.VarWChar).Value=activator;
			cmd.Parameters.Add("@wbName",OleDbType.VarWChar).Value=wbName;
			// The creator becomes the first entry of the '$'-separated member list that JoinWB
			// extends.
			cmd.Parameters.Add("@memberList",OleDbType.VarWChar).Value=activator;
			try { cmd.ExecuteNonQuery(); }
			finally { cn.Close(); }
			return wbID;
		}

		[WebMethod]
		public void uploadFigure(int wbID,int figureIndex,byte[] image)
		{
			OleDbConnection cn=new OleDbConnection(ConnStr);
			string sql="INSERT INTO wbFigure(wbID,figureIndex,myFigure) VALUES ("+wbID+","+figureIndex+",@image)";
			
			cn.Open();
			OleDbCommand cmd=new OleDbCommand(sql,cn);
			OleDbParameter para=new OleDbParameter("@image",OleDbType.VarBinary);
			para.Value=image;
			cmd.Parameters.Add(para);
			
			try { cmd.ExecuteNonQuery(); }
			finally { cn.Close(); }
		}
 
		[WebMethod]
		public WBFigure_Struct getNewFigure(int wbID,int Index)
		{
		OleDbConnection cn=new OleDbConnection(ConnStr);
			string sql="SELECT figureIndex,myFigure FROM wbFigure WHERE figureIndex>"+Index+" and wbID="+wbID;
			
			cn.Open();
			OleDbDataAdapter da=new OleDbDataAdapter(sql,cn);
			DataSet ds=new DataSet();
			try { da.Fill(ds,"wbFigure"); }
			finally { cn.Close(); }

			WBFigure_Struct tmpFig=new WBFigure_Struct();
			
			int RowNumber=ds.Tables["wbFigure"].Rows.Count;
			
			// Only the last row the query yields is returned, or figureIndex -1 when no figure has
			// an index above Index, so the caller can keep passing back the index it last
			// received.
			if(RowNumber!=0)
			{
				tmpFig.figureIndex=(int)ds.Tables["wbFigure"].Rows[RowNumber-1][0];
				tmpFig.image=(byte[])ds.Tables["wbFigure"].Rows[RowNumber-1][1];
			}
			else
				tmpFig.figureIndex=-1;

			return tmpFig;
		}

		
		[WebMethod]
		public WBInfor_Struct[] UpdateWB(int index)
		{
			WBInfor_Struct[] wb;

			OleDbConnection cn=new OleDbConnection(ConnStr);
			cn.Open();
			string sql="SELECT wbID,activator,wbName FROM WBInfor";
			
			OleDbDataAdapter da=new OleDbDataAdapter(sql,cn);
			DataSet ds=new DataSet();
			try { da.Fill(ds,"WBInfor"); }
			finally { cn.Close(); }

			DataTable tab=ds.Tables["WBInfor"];
			
			// index is the number of boards the caller already holds, and an equal count means
			// nothing is new. Otherwise, for example, 5 rows with index 3 returns rows 3 and 4.
			if(tab.Rows.Count==index)
			{
				wb=new WBInfor_Struct[1];
				wb[0].wbID=-1;
			}
			else
			{
				wb=new WBInfor_Struct[tab.Rows.Count-index];
				int j=0;
				
				for(int i=index;i<tab.Rows.Count;i++)
				{
					wb[j].wbID=(int)(tab.Rows[i][0]);
					wb[j].activator=(string)(tab.Rows[i][1]);
					wb[j].wbName=(string)(tab.Rows[i][2]);
					j++;
				}
			}
			return wb;
		}

		[WebMethod]
		public void JoinWB(int wbID,string member)
		{
			OleDbConnection cn=new OleDbConnection(ConnStr);
			cn.Open();
			string sql="SELECT memberList FROM WBInfor WHERE wbID="+wbID;
			
			OleDbDataAdapter da=new OleDbDataAdapter(sql,cn);
			DataSet ds=new DataSet();
			da.Fill(ds,"WBInfor");

			DataTable tab=ds.Tables["WBInfor"];
			da.UpdateCommand=new OleDbCommand("UPDATE WBInfor SET memberList=? WHERE wbID="+wbID,cn);
			// The parameter is bound to the memberList source column and sized to the old list
			// plus '$' plus the member, which is exactly the length of the appended value.
			da.UpdateCommand.Parameters.Add("@memberList",OleDbType.VarChar,((string)(tab.Rows[0][0])).Length+member.Length+1,"memberList");
			
			// A name already in the list leaves it unchanged, so joining twice adds no duplicate.
			bool flag=false;
			string[] name=((string)(tab.Rows[0][0])).Split('$');
			foreach(string i in name)
				if(i.CompareTo(member)==0)
				{
					flag=true;
					break;
				}

			if(!flag)
			{
				// For example, "ann$bob" joined by "cy" becomes "ann$bob$cy"; GetChanges then
				// passes only this modified row to Update, which runs UpdateCommand.
				tab.Rows[0][0]=tab.Rows[0][0]+"$"+member;
				DataSet daU=ds.GetChanges(DataRowState.Modified);
				da.Update(daU,"WBInfor");
			}
			cn.Close();
		}

		[WebMethod]
		public string GetMemberList(int wbID)
		{
			OleDbConnection cn=new OleDbConnection(ConnStr);
			cn.Open();
			string sql="SELECT memberList FROM WBInfor WHERE wbID="+wbID;
			
			OleDbDataAdapter da=new OleDbDataAdapter(sql,cn);
			DataSet ds=new DataSet();
			try { da.Fill(ds,"WBInfor"); }
			finally { cn.Close(); }

			// Returns the raw '$'-separated list built by IntializeWB and JoinWB.
			return ((string)(ds.Tables["WBInfor"].Rows[0][0]));
		}
		
		[WebMethod]
		public WB_Struct UpdateWBMsg(int wbID,int wbMsgID)
		{
			WB_Struct wbData=new WB_Struct();
			OleDbConnection cn=new OleDbConnection(ConnStr);
			string sql="SELECT  wbMsg,wbCol,width,erase,myguid,wbMsgID FROM WBContent WHERE wbID="+wbID+" and wbMsgID>"+wbMsgID;
			
			OleDbDataAdapter da=new OleDbDataAdapter(sql,cn);
			DataSet ds=new DataSet();
			// Fill opens the closed connection itself and closes it again after reading.
			da.Fill(ds,"WBContent");

			DataTable tab=ds.Tables["WBContent"];
			
			if(tab.Rows.Count>0)
			{
				byte[][] data=new byte[tab.Rows.Count][];
				byte[][] col=new byte[tab.Rows.Count][];
				int[] width=new int[tab.Rows.Count];
				bool[] erase=new bool[tab.Rows.Count];
				string[] guid=new string[tab.Rows.Count];
				
				for(int i=0;i<tab.Rows.Count;i++)
				{
					data[i]=(byte[])(tab.Rows[i][0]);
					col[i]=(byte[])(tab.Rows[i][1]);
					width[i]=(int)(tab.Rows[i][2]);
					erase[i]=(bool)(tab.Rows[i][3]);
					guid[i]=(string)(tab.Rows[i][4]);
				}
				
				 // The returned wbMsgID is that of the last row read, and the caller passes it
				 // back on the next poll to get only later strokes.
				 wbMsgID=(int)(tab.Rows[tab.Rows.Count-1][5]);
				
				wbData.wbMsgID=wbMsgID;
				wbData.recData=data;
				wbData.recCol=col;
				wbData.width=width;
				wbData.erase=erase;
				wbData.guid=guid;
			}
			else
				wbData.wbMsgID=-1;

			return wbData;
		}

		[WebMethod]
		public void InsertWBMsg(byte[] wbMsg,byte[] wbCol,float width,bool erase,string guid,int wbID)
		{
			OleDbConnection cn=new OleDbConnection(ConnStr);
			string sql="INSERT INTO WBContent(wbMsg,wbID,wbCol,width,erase,myguid) VALUES (@wbMsg,"+wbID+",@wbCol,@width,@erase,@guid)";
			
			cn.Open();
			OleDbCommand cmd=new OleDbCommand(sql,cn);
			// These parameters are also matched by position, so the Add order below must follow
			// the placeholder order wbMsg, wbCol, width, erase, guid.
			OleDbParameter param1=new OleDbParameter("@wbMsg",OleDbType.Binary);
			OleDbParameter param2=new OleDbParameter("@wbCol",OleDbType.Binary);
			OleDbParameter param3=new OleDbParameter("@width",OleDbType.Integer);
			OleDbParameter param4=new OleDbParameter("@erase",OleDbType.Boolean);
			OleDbParameter param5=new OleDbParameter("@guid",OleDbType.VarChar);

			param1.Value=wbMsg;
			param2.Value=wbCol;
			// The cast truncates toward zero, so a width of 2.7 is stored as 2.
			param3.Value=(int)width;
			param4.Value=erase;
			param5.Value=guid;

			cmd.Parameters.Add(param1);
			cmd.Parameters.Add(param2);
			cmd.Parameters.Add(param3);
			cmd.Parameters.Add(param4);
			cmd.Parameters.Add(param5);

			try { cmd.ExecuteNonQuery(); }
			finally { cn.Close(); }
		}

		[WebMethod]
		public void Reset()
		{
			// Makes the next IntializeWB reseed the counter from the database; stored boards are
			// untouched.
			nextWBID=0;
		}
	}
}

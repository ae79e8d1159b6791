/*
 * Runs a class-attendance web service whose slots are held in static arrays, so every request
 * shares them. A teacher login loads up to 64 user IDs from the data1 table and opens the class.
 * Student logins succeed only after that, and only for IDs that have a slot. Clients call ack
 * periodically to stamp the time, and each teacher ack recomputes who is online from those stamps.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.Services;

namespace Login
{
	/// <summary>
	/// Login 的摘要描述。
	/// </summary>
	public class Login : System.Web.Services.WebService
	{
		public struct UserStat
		{
			public string UserID;
			public int LastAck;
		};
	public struct UserList
		{
			public string UserID;
			public bool online;
		};
		private System.Data.OleDb.OleDbConnection myConnection;
		public System.Data.DataTable myDataTable;
		public System.Data.OleDb.OleDbDataAdapter myAdapter;
	private static int UserNum=64;
		private static string TeacherName="Larkin";
		private string connStr="Provider=Microsoft.Jet.OLEDB.4.0;Data Source = C:\\Inetpub\\userid.mdb";
		private static  int TimeOut=6;
		/// <summary>
		/// US and UL share indexes: slot i in both arrays refers to the same user, because LoadUSUL
		/// fills both from the same row.
		/// </summary>
		public static UserStat[] US=new UserStat[UserNum];
		public static UserList[] UL=new UserList[UserNum];
		public static bool teacherOn=false;
		private int LoadUSUL()
		{
          int i;
		  System.Data.DataSet dataSet=new System.Data.DataSet();
		  myConnection=new System.Data.OleDb.OleDbConnection(connStr);
		  string sqlCmd="SELECT * from data1 ";
		  myAdapter=new System.Data.OleDb.OleDbDataAdapter(sqlCmd,myConnection);
		  myAdapter.Fill(dataSet,"data1");
		  myDataTable=dataSet.Tables["data1"];
	   // Stops at UserNum, so rows past 64 are ignored, yet the full row count is still returned.
	   for(i=0;i<myDataTable.Rows.Count&&i<UserNum;i++)
		   {
		   US[i].UserID=string.Copy(myDataTable.Rows[i][1].ToString());
		   US[i].LastAck=0;
		  
			   UL[i].UserID=string.Copy(myDataTable.Rows[i][1].ToString());
			   UL[i].online=false;
		   
		   }
		  return myDataTable.Rows.Count;
		}
 private void MaintainUL()
 {
   int i,t;
   DateTime system_time=DateTime.Now;
 t=system_time.Hour*60*60+system_time.Minute*60+system_time.Second;
	 // Adding 86400 before the modulo handles midnight: with t=10 and LastAck=86398 the gap is 12
	 // seconds, which is above TimeOut of 6, so the slot goes offline.
	 for(i=0;i<UserNum;i++)
		 if((t-US[i].LastAck+86400)%86400>TimeOut)
			 UL[i].online=false;
         else 
			 UL[i].online=true;
 }

 /// <summary>
 /// Linear search that returns UserNum when no slot matches; callers test for that value as not
 /// found.
 /// </summary>
 private int index(string id)
 {
   int i;
	 for(i=0;i<UserNum;i++)
     if(id!=null&&id.Equals(US[i].UserID))
		break;
     return i;
 }
#region Web 服務設計工具產生的程式碼

		public Login()
		{
			//此為 ASP.NET Web Services 設計工具所需的呼叫。
			InitializeComponent();
		}

		//Web 服務設計工具需要這項宣告。
		private IContainer components = null;
				
		/// <summary>
		/// 設計工具支援 - 請勿使用程式碼編輯器修改這個方法
		/// 的內容。
		/// </summary>
		private void InitializeComponent()
		{
		}


		/// <summary>
		/// 清除任何使用中的資源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);		
		}
		
#endregion

		[WebMethod]
		public int login(string UserID,string UserPW)
		{
            DateTime system_time=DateTime.Now;
			System.Data.DataSet dataSet=new System.Data.DataSet();
			myConnection=new System.Data.OleDb.OleDbConnection(connStr);
			string sqlCmd="SELECT * from data1 where UserID=?  and UserPW=?";
			myAdapter=new System.Data.OleDb.OleDbDataAdapter(sqlCmd,myConnection);
			myAdapter.SelectCommand.Parameters.AddWithValue("?",UserID ?? "");
			myAdapter.SelectCommand.Parameters.AddWithValue("?",UserPW ?? "");
			myAdapter.Fill(dataSet,"data1");
			myDataTable=dataSet.Tables["data1"];
			// Exactly one matching row means the ID and password pair is valid; otherwise 0 is
			// returned.
			if(myDataTable.Rows.Count==1)
			{
				// A teacher login reloads every slot, which resets all online flags and
				// heartbeats.
				if(UserID.Equals(TeacherName))
				{
					 LoadUSUL();
					teacherOn=true;
				}
               // Returns 2 when the class is closed or the ID has no slot, and 3 when a student is
               // already online; otherwise it stamps the heartbeat and returns 1.
               if(teacherOn==false||index(UserID)==UserNum)
				   return 2;
			   else if(!UserID.Equals(TeacherName)&&(UL[index(UserID)].online))
				   return 3;
			
			   else 
			       {
					 US[index(UserID)].LastAck=system_time.Hour*60*60+system_time.Minute*60+system_time.Second;
						UL[index(UserID)].online=true;
			   return 1;

				   }
			}

			else
				return 0;

		}
		[WebMethod]
		public int online_Num()
		{
			int i,total_online=0;
			// Counts the flags as last set by login, logout or MaintainUL, without recomputing
			// them from heartbeats.
			for(i=0,total_online=0;i<UserNum;i++)
				if(UL[i].online)
					total_online++;
			return total_online;


		}
		[WebMethod]
		public void logout(string UserID)
		{
			if(index(UserID)==UserNum)
				return;
			UL[index(UserID)].online=false;
			if(UserID.Equals(TeacherName))
				teacherOn=false;
		}
		[WebMethod]
		public void ack(string UserID)
		{
			DateTime system_time=DateTime.Now;
			if(index(UserID)==UserNum)
				return;
			US[index(UserID)].LastAck=system_time.Hour*60*60+system_time.Minute*60+system_time.Second;
			// Only a teacher ack runs MaintainUL, so other users' online flags change only as
			// often as the teacher acks.
			if(UserID.Equals(TeacherName))
				this.MaintainUL();
		}
     [WebMethod]
     public void destroy(string TeacherPW)
     {
		  int i;
		  // Only the teacher, by her password, may end the class.
		  System.Data.DataSet dataSet=new System.Data.DataSet();
		  myAdapter=new System.Data.OleDb.OleDbDataAdapter("SELECT * from data1 where UserID=?  and UserPW=?",new System.Data.OleDb.OleDbConnection(connStr));
		  myAdapter.SelectCommand.Parameters.AddWithValue("?",TeacherName);
		  myAdapter.SelectCommand.Parameters.AddWithValue("?",TeacherPW ?? "");
		  // Fill returns the number of rows added; anything other than one match leaves the slots
		  // untouched.
		  if(myAdapter.Fill(dataSet,"data1")!=1)
			  return;
		  for( i=0;i<UserNum;i++)
		  {
			  UL[i].UserID=string.Copy("");
			  UL[i].online=false;
			  US[i].UserID=string.Copy("");
			  US[i].LastAck=0;
		  }
		  teacherOn=false;

	 }
	[WebMethod]
	public UserList[] GetUserList()
	{
          return UL;
	}
	}
}

/*
 * Serves a quiz over an ASMX web service backed by an OLE DB (Jet) database. Question rows live in
 * QuizData, keyed by OwnerID, QuizGroup and Num. QuizSch links questions to a ClassID with an
 * increasing TimeNum order, and QuizAns holds one answer per student per scheduled question. Every
 * web method opens its own connection, runs positional-parameter commands in sequence and closes
 * the connection before returning, so no state is shared between calls. The lookup methods return
 * null rather than an empty array when nothing matches, while the writing methods report failure
 * by returning false.
 */
namespace Quiz_WebService
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Data;
	using System.Diagnostics;
	using System.Web;
	using System.Web.Services;
		
	/// <summary>
	/// Summary description for Quiz_Server.
	/// </summary>
	public class Quiz_Server : System.Web.Services.WebService
	{		
		private const int MAX = 1000000000;
		/// <summary>
		/// Every web method builds a fresh connection from this string, so they all work on the
		/// same database file.
		/// </summary>
		private const string ConnStr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\InetPub\\Quiz.mdb";

		private System.ComponentModel.IContainer components = null;

		public Quiz_Server()
		{
			//CODEGEN: This call is required by the ASP.NET Web Services Designer
			InitializeComponent();
		}
		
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
		protected override void Dispose(bool disposing)
		{
			// The designer container stays null in this class because InitializeComponent adds
			// nothing, so the null check is what keeps Dispose from throwing.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Stores a student's answer, replacing any earlier answer to the same question in the same
		/// class.
		/// </summary>
		[WebMethodAttribute()]
		public bool
		SendAns(QuizAns Ans)
		{	
			System.Data.OleDb.OleDbConnection Conn = new System.Data.OleDb.OleDbConnection(ConnStr);
			Conn.Open ();		
			
			// OLE DB binds "?" placeholders by position, not by name, so the Parameters.Add calls
			// below must follow the placeholder order exactly; the "@pN" names carry no meaning.
			string sqlcommand = "delete from QuizAns where ClassID = ? and OwnerID=? and QuizGroup=? and Num=? and StudentID=? ";
			System.Data.OleDb.OleDbCommand comm;
			comm = new System.Data.OleDb.OleDbCommand(sqlcommand,Conn);
			comm.Parameters.Add ("@p1",System.Data.OleDb.OleDbType.Integer).Value=Ans.ClassID;
			comm.Parameters.Add ("@p2",System.Data.OleDb.OleDbType.VarWChar).Value=Ans.OwnerID;
			comm.Parameters.Add ("@p3",System.Data.OleDb.OleDbType.VarWChar).Value=Ans.QuizGroup;
			comm.Parameters.Add ("@p4",System.Data.OleDb.OleDbType.Integer).Value=Ans.Num;	
			comm.Parameters.Add ("@p5",System.Data.OleDb.OleDbType.VarWChar).Value=Ans.StudentID;
			System.Data.OleDb.OleDbDataReader dataReader;
			// If the delete fails, the connection is closed and the exception reaches the caller;
			// only a failed insert is turned into a false result.
			try { dataReader = comm.ExecuteReader(); } catch { Conn.Close (); throw; }
			dataReader.Close ();
			try
			{	//Insert Questions
				// The insert has no column list, so the seven values must follow the QuizAns
				// table's column order: ClassID, OwnerID, QuizGroup, Num, StudentID, StudentAns,
				// Correct.
				sqlcommand="insert into QuizAns Values(?,?,?,?,?,?,?)";
				comm = new System.Data.OleDb.OleDbCommand(sqlcommand,Conn);
				comm.Parameters.Add ("@p1",System.Data.OleDb.OleDbType.Integer).Value=Ans.ClassID;
				comm.Parameters.Add ("@p2",System.Data.OleDb.OleDbType.VarWChar).Value=Ans.OwnerID;
				comm.Parameters.Add ("@p3",System.Data.OleDb.OleDbType.VarWChar).Value=Ans.QuizGroup;
				comm.Parameters.Add ("@p4",System.Data.OleDb.OleDbType.Integer).Value=Ans.Num;	
				comm.Parameters.Add ("@p5",System.Data.OleDb.OleDbType.VarWChar).Value=Ans.StudentID;
				comm.Parameters.Add ("@p6",System.Data.OleDb.OleDbType.VarWChar).Value=Ans.StudentAns;
				comm.Parameters.Add ("@p7",System.Data.OleDb.OleDbType.Boolean).Value=Ans.Correct;
				dataReader = comm.ExecuteReader();
				dataReader.Close ();
			}
			catch(Exception ex)
			{
				System.Diagnostics.Debug.Write(ex.Message);
				return false;
			}
			finally
			{
				Conn.Close ();
			}
			return true;
		
		}

		/// <summary>
		/// Returns the questions scheduled for a class whose TimeNum is greater than the given one,
		/// so a client that passes the highest TimeNum it has seen gets only later entries.
		/// </summary>
		[WebMethodAttribute()]
		public QuizData []
		GetQuizSch(int TimeNum,int ClassID)
		{
			ArrayList array = new ArrayList();
			QuizData [] Data = null;
			System.Data.OleDb.OleDbConnection Conn = new System.Data.OleDb.OleDbConnection(ConnStr);
			Conn.Open ();
			try
			{
				// "select *" returns all QuizData columns first (indexes 0 to 11), followed by the
				// QuizSch columns in its insert order: ClassID, OwnerID, QuizGroup, Num, TimeNum.
				string sqlcommand = "select * from QuizData a,QuizSch b where b.ClassID = ? and TimeNum > ? and a.OwnerID = b.OwnerID and a.QuizGroup = b.QuizGroup and a.Num = b.Num" ;
				System.Data.OleDb.OleDbCommand comm = new System.Data.OleDb.OleDbCommand(sqlcommand,Conn);
				comm.Parameters.Add ("@p1",System.Data.OleDb.OleDbType.Integer).Value=ClassID;
				comm.Parameters.Add ("@p2",System.Data.OleDb.OleDbType.Integer).Value=TimeNum;
				System.Data.OleDb.OleDbDataReader dataReader = comm.ExecuteReader();	
				while (dataReader.Read() == true)
				{	QuizData data = new QuizData();
					data.OwnerID = dataReader.GetString(0);
					data.QuizGroup = dataReader.GetString(1);
					data.Num = dataReader.GetInt32(2);
					data.Question = dataReader.GetString(3);
					data.ChoiceA = dataReader.GetString(4);
					data.ChoiceB = dataReader.GetString(5);
					data.ChoiceC = dataReader.GetString(6);
					data.ChoiceD = dataReader.GetString(7);
					data.Ans = dataReader.GetString(8);
					data.Havepics = dataReader.GetBoolean(9);
					// TimeNum comes from the QuizSch part of the join: 12 QuizData columns plus 4
					// more QuizSch columns puts it at index 16.
					data.TimeNum = dataReader.GetInt32(16);
					// The picture column is read only when the row says it has one; otherwise
					// Picture stays null. UpdateTime is not filled by this method.
					if (data.Havepics) 
						data.Picture = (byte [])dataReader.GetValue(10);
					else
						data.Picture = null;
					array.Add(data);
				}
				// With no matching rows, Data stays null, so callers must handle a null array
				// rather than an empty one.
				if (array.Count !=0)
				{
					Data = new QuizData[array.Count];
					array.CopyTo (Data);
				}
				
			}
			finally
			{
				Conn.Close ();
			}
			return Data;
		}


		/// <summary>
		/// Returns every question in one owner's group, including its picture and last update time,
		/// or null if the group has no rows.
		/// </summary>
		[WebMethodAttribute()]
		public QuizData [] 
		GetQuizData(string OwnerID,string QuizGroup)
		{
			ArrayList array = new ArrayList();
			QuizData [] Data = null;
			System.Data.OleDb.OleDbConnection Conn = new System.Data.OleDb.OleDbConnection(ConnStr);
			Conn.Open ();
			try
			{
				string sqlcommand = "select * from QuizData a where a.OwnerID = ? and a.QuizGroup = ?";
				System.Data.OleDb.OleDbCommand comm = new System.Data.OleDb.OleDbCommand(sqlcommand,Conn);
				comm.Parameters.Add ("@p1",System.Data.OleDb.OleDbType.VarWChar).Value=OwnerID;
				comm.Parameters.Add ("@p2",System.Data.OleDb.OleDbType.VarWChar).Value=QuizGroup;
				System.Data.OleDb.OleDbDataReader dataReader = comm.ExecuteReader();	
				while (dataReader.Read() == true)
				{	QuizData data = new QuizData();
					data.OwnerID = dataReader.GetString(0);
					data.QuizGroup = dataReader.GetString(1);
					data.Num = dataReader.GetInt32(2);
					data.Question = dataReader.GetString(3);
					data.ChoiceA = dataReader.GetString(4);
					data.ChoiceB = dataReader.GetString(5);
					data.ChoiceC = dataReader.GetString(6);
					data.ChoiceD = dataReader.GetString(7);
					data.Ans = dataReader.GetString(8);
					data.Havepics = dataReader.GetBoolean(9);
					if (data.Havepics) 
						data.Picture = (byte [])dataReader.GetValue(10);
					else
						data.Picture = null;
					// Index 11 is the update timestamp that AddQuizDataA writes as its twelfth
					// insert value.
					data.UpdateTime = dataReader.GetDateTime(11);
					array.Add(data);
				}
				if (array.Count >0)
				{
					Data = new QuizData[array.Count];
					array.CopyTo (Data);
				}
			}
			finally
			{
				Conn.Close ();
			}
			return Data;
		}

		/// <summary>
		/// Schedules a question for a class by giving it the next TimeNum after the class's current
		/// highest. A question that is already scheduled is moved to the end rather than added
		/// twice.
		/// </summary>
		[WebMethodAttribute()]
		public bool 
		AddQuizSch(QuizData Data)
		{    
			System.Data.OleDb.OleDbConnection Conn = new System.Data.OleDb.OleDbConnection(ConnStr);
			Conn.Open ();		
			string sqlcommand = "select * from QuizSch where OwnerID=? and QuizGroup=? and Num=? and ClassID=?";
			System.Data.OleDb.OleDbCommand comm = new System.Data.OleDb.OleDbCommand(sqlcommand,Conn);
			comm.Parameters.Add ("@p1",System.Data.OleDb.OleDbType.VarWChar).Value=Data.OwnerID;
			comm.Parameters.Add ("@p2",System.Data.OleDb.OleDbType.VarWChar).Value=Data.QuizGroup;
			comm.Parameters.Add ("@p3",System.Data.OleDb.OleDbType.Integer).Value=Data.Num;				
			comm.Parameters.Add ("@p4",System.Data.OleDb.OleDbType.VarWChar).Value=Data.ClassID;
			System.Data.OleDb.OleDbDataReader dataReader;
			try { dataReader = comm.ExecuteReader(); } catch { Conn.Close (); throw; }
			try{
				// A row here means the question is already scheduled for this class, so the update
				// branch runs; otherwise a new schedule row is inserted.
				if (dataReader.Read())
				{
					dataReader.Close ();
					// The class has at least one schedule row (the one just found), so this MAX
					// should not come back empty. For example, with a current maximum of 4, the
					// question's TimeNum becomes 5.
					sqlcommand = "select MAX(TimeNum) from QuizSch where ClassID = ?";
					comm = new System.Data.OleDb.OleDbCommand(sqlcommand,Conn);
					comm.Parameters.Add ("@p1",System.Data.OleDb.OleDbType.VarWChar).Value=Data.ClassID;
					dataReader = comm.ExecuteReader();
					int MaxOrd;
					if (dataReader.Read())
						MaxOrd = dataReader.GetInt32(0);
					else
						MaxOrd = 0;
					dataReader.Close();
					sqlcommand = "update QuizSch SET TimeNum = ? where OwnerID=? and QuizGroup=? and Num=? and ClassID=?";
					comm = new System.Data.OleDb.OleDbCommand(sqlcommand,Conn);
					comm.Parameters.Add ("@p1",System.Data.OleDb.OleDbType.Integer).Value=MaxOrd+1;
					comm.Parameters.Add ("@p2",System.Data.OleDb.OleDbType.VarWChar).Value=Data.OwnerID;
					comm.Parameters.Add ("@p3",System.Data.OleDb.OleDbType.VarWChar).Value=Data.QuizGroup;
					comm.Parameters.Add ("@p4",System.Data.OleDb.OleDbType.Integer).Value=Data.Num;				
					comm.Parameters.Add ("@p5",System.Data.OleDb.OleDbType.Integer).Value=Data.ClassID;
					dataReader = comm.ExecuteReader();
					dataReader.Close ();
				}
				else
				{	
					dataReader.Close();
					// The class may have no schedule rows yet, in which case MAX returns a
					// database null. The IsDBNull check then yields 0, so the first scheduled
					// question gets TimeNum 1.
					sqlcommand = "select MAX(TimeNum) from QuizSch where ClassID=?";
					comm = new System.Data.OleDb.OleDbCommand(sqlcommand,Conn);
					comm.Parameters.Add ("@p1",System.Data.OleDb.OleDbType.Integer).Value=Data.ClassID;
					dataReader = comm.ExecuteReader();
					int MaxTimeNum;
					if (dataReader.Read() && dataReader.IsDBNull(0) == false)
						MaxTimeNum = dataReader.GetInt32(0);
					else
						MaxTimeNum = 0;
					dataReader.Close();
					// The positional values follow the QuizSch column order: ClassID, OwnerID,
					// QuizGroup, Num, TimeNum. GetQuizSch's index 16 relies on this order.
					sqlcommand="insert into QuizSch Values(?,?,?,?,?)";
					comm = new System.Data.OleDb.OleDbCommand(sqlcommand,Conn);
					comm.Parameters.Add ("@p1",System.Data.OleDb.OleDbType.Integer).Value=Data.ClassID;
					comm.Parameters.Add ("@p2",System.Data.OleDb.OleDbType.VarWChar).Value=Data.OwnerID;
					comm.Parameters.Add ("@p3",System.Data.OleDb.OleDbType.VarWChar).Value=Data.QuizGroup;
					comm.Parameters.Add ("@p4",System.Data.OleDb.OleDbType.Integer).Value=Data.Num;				
					comm.Parameters.Add ("@p5",System.Data.OleDb.OleDbType.Integer).Value=MaxTimeNum+1;				
					dataReader = comm.ExecuteReader();
					dataReader.Close ();
				}
				
			}
			catch(Exception ex)
			{
				System.Diagnostics.Debug.Write(ex.Message);
				return false;
			}
			finally
			{
				// Runs on every exit path, including the early false return from the catch.
				dataReader.Close ();
				Conn.Close ();
			}
			return true;
		}

		/// <summary>
		/// Removes all answers and all schedule entries for one class; the questions in QuizData
		/// are left alone. Any exception gives false.
		/// </summary>
		[WebMethodAttribute()]
		public bool
		ClearDatabase(int ClassID)
		{
			System.Data.OleDb.OleDbConnection Conn = new System.Data.OleDb.OleDbConnection(ConnStr);
			Conn.Open();
			try
			{
				string sqlcommand = "delete from QuizAns where ClassID = ?";
				System.Data.OleDb.OleDbCommand comm = new System.Data.OleDb.OleDbCommand(sqlcommand,Conn);
				comm.Parameters.Add ("@p1",System.Data.OleDb.OleDbType.Integer).Value=ClassID;
				System.Data.OleDb.OleDbDataReader dataReader = comm.ExecuteReader();
				dataReader.Close ();
				
				sqlcommand = "delete from QuizSch where ClassID = ?";
				comm = new System.Data.OleDb.OleDbCommand(sqlcommand,Conn);
				comm.Parameters.Add ("@p1",System.Data.OleDb.OleDbType.Integer).Value=ClassID;
				dataReader = comm.ExecuteReader();
				dataReader.Close ();
			}
			catch
			{
				return false;
			}
			finally
			{
				Conn.Close ();
			}
			return true;		
		}


		/// <summary>
		/// Wraps AddQuizDataA with its own connection. Any exception, including one from opening
		/// the connection or from the delete step inside AddQuizDataA, is written to debug output
		/// and becomes false.
		/// </summary>
		[WebMethodAttribute()]
		public bool 
		AddQuizData(QuizData Data)
		{    
			System.Data.OleDb.OleDbConnection Conn = new System.Data.OleDb.OleDbConnection(ConnStr);
			try
			{
				Conn.Open ();	
				if (AddQuizDataA(Data,Conn)==false)
					return false;	
			}
			catch(Exception ex)
			{
				System.Diagnostics.Debug.Write(ex.Message);
				return false;
			}
			finally
			{
				Conn.Close ();
			}
			return true;
		}

		/// <summary>
		/// Saves one question using a connection the caller has already opened, replacing any row
		/// with the same OwnerID, QuizGroup and Num.
		/// </summary>
		[WebMethodAttribute()]
		private bool 
		AddQuizDataA(QuizData Data,System.Data.OleDb.OleDbConnection Conn)
		{    
			string sqlcommand;
			System.Data.OleDb.OleDbCommand comm;
			// A Num of 0 asks for the next free number in the group. The chosen value is written
			// back into the passed QuizData object.
			if (Data.Num == 0)
			//Insert Series Questions
			{
			

				sqlcommand = "select Max(Num) from Quizdata where OwnerID=? and QuizGroup=? ";
				comm = new System.Data.OleDb.OleDbCommand(sqlcommand,Conn);
				comm.Parameters.Add ("@p1",System.Data.OleDb.OleDbType.VarWChar).Value=Data.OwnerID;
				comm.Parameters.Add ("@p2",System.Data.OleDb.OleDbType.VarWChar).Value=Data.QuizGroup;
				System.Data.OleDb.OleDbDataReader dataReader = comm.ExecuteReader();
				int Num;
				// An empty group returns a database null from MAX and so starts at 1. For example,
				// if the group's highest Num is 7, the new question gets 8.
				if (dataReader.Read() && dataReader.IsDBNull(0) == false)
					Num = dataReader.GetInt32(0);
				else
					Num = 0;
				Data.Num = Num + 1;
				dataReader.Close ();
			}
			//Insert Questions
			sqlcommand = "delete from Quizdata where OwnerID=? and QuizGroup=? and Num=? ";
			comm = new System.Data.OleDb.OleDbCommand(sqlcommand,Conn);
			comm.Parameters.Add ("@p1",System.Data.OleDb.OleDbType.VarWChar).Value=Data.OwnerID;
			comm.Parameters.Add ("@p2",System.Data.OleDb.OleDbType.VarWChar).Value=Data.QuizGroup;
			comm.Parameters.Add ("@p3",System.Data.OleDb.OleDbType.Integer).Value=Data.Num;
			System.Data.OleDb.OleDbDataReader dr2= comm.ExecuteReader();
			dr2.Close ();
			try
			{	//Insert Questions
				// There are twelve positional values in QuizData column order. The last two are
				// the picture and the save time, which GetQuizData reads back at indexes 10 and
				// 11.
				sqlcommand="insert into QuizData Values(?,?,?,?,?,?,?,?,?,?,?,?)";
				comm = new System.Data.OleDb.OleDbCommand(sqlcommand,Conn);
				comm.Parameters.Add ("@p1",System.Data.OleDb.OleDbType.VarWChar).Value=Data.OwnerID;
				comm.Parameters.Add ("@p2",System.Data.OleDb.OleDbType.VarWChar).Value=Data.QuizGroup;
				comm.Parameters.Add ("@p3",System.Data.OleDb.OleDbType.Integer).Value=Data.Num;
				comm.Parameters.Add ("@p4",System.Data.OleDb.OleDbType.VarWChar).Value=Data.Question;
				comm.Parameters.Add ("@p5",System.Data.OleDb.OleDbType.VarWChar).Value=Data.ChoiceA;
				comm.Parameters.Add ("@p6",System.Data.OleDb.OleDbType.VarWChar).Value=Data.ChoiceB;
				comm.Parameters.Add ("@p7",System.Data.OleDb.OleDbType.VarWChar).Value=Data.ChoiceC;
				comm.Parameters.Add ("@p8",System.Data.OleDb.OleDbType.VarWChar).Value=Data.ChoiceD;
				comm.Parameters.Add ("@p9",System.Data.OleDb.OleDbType.VarWChar).Value=Data.Ans;
				comm.Parameters.Add ("@p10",System.Data.OleDb.OleDbType.Boolean).Value=Data.Havepics;
				// Without a picture, a database null is stored in the binary column, matching how
				// the readers skip index 10 when Havepics is false.
				if (Data.Havepics)
					comm.Parameters.Add ("@p11",System.Data.OleDb.OleDbType.LongVarBinary).Value=Data.Picture;
				else
					comm.Parameters.Add ("@p11",System.Data.OleDb.OleDbType.LongVarBinary).Value=System.DBNull.Value;	
				comm.Parameters.Add ("@p12",System.Data.OleDb.OleDbType.Date).Value=System.DateTime.Now;	
				System.Data.OleDb.OleDbDataReader dataReader = comm.ExecuteReader();
				dataReader.Close ();
			}
			catch(Exception ex)
			{
				System.Diagnostics.Debug.Write(ex.Message);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Counts a class's answers per question, split by correct and incorrect, as two separate
		/// groups of AnsStat entries.
		/// </summary>
		[WebMethodAttribute()]
		public AnsStat [] 
		GetAnsStat(int ClassID)
		{
			ArrayList array = new ArrayList();	
			AnsStat [] Stat=null;
	
			System.Data.OleDb.OleDbConnection Conn = new System.Data.OleDb.OleDbConnection(ConnStr);
			Conn.Open ();
			try
			{
				// Grouped by question, so each row gives the number of correct answers to one
				// question.
				string sqlcommand = "SELECT OwnerID, QuizGroup,Num,Count(Correct)  FROM QuizAns WHERE ClassID =? and Correct = true  GROUP BY OwnerID, QuizGroup, Num" ;
				System.Data.OleDb.OleDbCommand comm = new System.Data.OleDb.OleDbCommand(sqlcommand,Conn);
				comm.Parameters.Add ("@p1",System.Data.OleDb.OleDbType.Integer).Value=ClassID;
				System.Data.OleDb.OleDbDataReader dataReader = comm.ExecuteReader();	
				while (dataReader.Read() == true)
				{	AnsStat temp=new AnsStat();
					temp.ClassID = ClassID;		
					temp.OwnerID = dataReader.GetString(0);
					temp.QuizGroup = dataReader.GetString(1);
					temp.Num = dataReader.GetInt32(2);
					temp.Total = dataReader.GetInt32(3);
					// Correct marks which count Total holds. For example, 3 right and 2 wrong
					// answers to a question produce two entries: one with Total 3 and Correct
					// true, one with Total 2 and Correct false.
					temp.Correct = true;
					array.Add(temp);
				}
				dataReader.Close();
				// This is the same query for wrong answers. A question with no wrong answers gets
				// no false entry, and an unanswered question gets no entry at all.
				sqlcommand = "SELECT OwnerID, QuizGroup,Num,Count(Correct)  FROM QuizAns WHERE ClassID =? and Correct = false  GROUP BY OwnerID, QuizGroup, Num" ;
				comm = new System.Data.OleDb.OleDbCommand(sqlcommand,Conn);
				comm.Parameters.Add ("@p1",System.Data.OleDb.OleDbType.Integer).Value=ClassID;
				dataReader = comm.ExecuteReader();	
				while (dataReader.Read() == true)
				{	AnsStat temp=new AnsStat();
					temp.ClassID = ClassID;		
					temp.OwnerID = dataReader.GetString(0);
					temp.QuizGroup = dataReader.GetString(1);
					temp.Num = dataReader.GetInt32(2);
					temp.Total = dataReader.GetInt32(3);
					temp.Correct = false;
					array.Add(temp);
				}
				dataReader.Close();
				// When the class has no answers, Stat stays null rather than becoming an empty
				// array.
				if (array.Count > 0 )
				{
					Stat = new AnsStat[array.Count];
					array.CopyTo (Stat);
				}
			}
			finally
			{
				Conn.Close ();
			}
			return Stat;
		}

		/// <summary>
		/// Returns a QuizAns holding only its field defaults (ClassID 1, empty strings, Num 0,
		/// Correct false).
		/// </summary>
		[WebMethodAttribute()]
		public QuizAns
		HelloWorld()
		{
			QuizAns Ans = new QuizAns();
			return Ans;
		}

		/// <summary>
		/// This is the question record that the web methods pass back and forth. TimeNum is filled
		/// only by GetQuizSch, UpdateTime only by GetQuizData, and ClassID is read only by
		/// AddQuizSch.
		/// </summary>
		public class QuizData
		{
			/// <summary>
			/// Holds the image bytes only when Havepics is true; otherwise it is null.
			/// </summary>
			public byte [] Picture;
			public System.DateTime UpdateTime;
			public string OwnerID = "";
			public string QuizGroup = "";
			/// <summary>
			/// 0 tells AddQuizDataA to assign the next free number in the group.
			/// </summary>
			public int Num = 0;
			public string Question = "";
			public string ChoiceA = "";
			public string ChoiceB = "";
			public string ChoiceC = "";
			public string ChoiceD = "";
			public string Ans = "";
			public bool Havepics = false;
			public int TimeNum = 0;
			public int ClassID = 1;

			public QuizData()
			{
			}
		}

		/// <summary>
		/// This is one student's answer to one question in a class, as stored by SendAns. Its first
		/// five fields together identify the row that a resubmission replaces.
		/// </summary>
		public class QuizAns
		{
			public int ClassID = 1;
			public string OwnerID = "";
			public string QuizGroup = "";
			public int Num = 0;
			public string StudentID = "";
			public string StudentAns = "";
			public bool Correct = false;

			public QuizAns()
			{
			}
		}

		/// <summary>
		/// This is one grouped count from GetAnsStat. Total is the number of answers to the
		/// question that match Correct.
		/// </summary>
		public class AnsStat
		{
			public bool Correct;
			public int Total;
			public int ClassID = 1;
			public string OwnerID = "";
			public string QuizGroup = "";
			public int Num = 0;

			public AnsStat()
			{
			}
		}
	}
}

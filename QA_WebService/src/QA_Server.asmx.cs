/*
 * Runs an ASP.NET web service over a Jet/Access database where users post questions, answer them,
 * vote on public questions, and poll for new items, with every query scoped by classID. The four
 * Update web methods delegate to private static helpers. Each helper opens its own OleDb
 * connection, fills a DataSet, closes the connection and turns the rows into struct arrays.
 * Polling depends on the client passing back how many rows it has already seen for each query. The
 * helpers return only the rows past that count, or a single element whose description holds a
 * status message. The write methods insert rows or raise counters with parameterised commands, and
 * GetCanvas returns a stored drawing by question ID.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Data.OleDb;

namespace QA_WebService
{
	/// <summary>
	/// Summary description for QA_Server.
	/// </summary>
	public class QA_Server : System.Web.Services.WebService
	{
		/// <summary>
		/// Every method builds a new connection from this string, opens it and closes it before
		/// returning, so no connection or DataSet is kept between calls.
		/// </summary>
		private const string ConnStr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\\InetPub\\QA.mdb";

		private System.ComponentModel.IContainer components = null;

		public QA_Server()
		{
			//CODEGEN: This call is required by the ASP.NET Web Services Designer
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

		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// InitializeComponent in this class creates nothing, so components stays null and this
			// branch is skipped unless a container gets assigned.
			if(disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// One question as its proposer or a public voter sees it. Q_Canvas is filled only when
		/// figure is true, and otherwise stays null.
		/// </summary>
		public struct AskQ_Struct
		{
			public int questionID;
			public string receiver;
			public string description;
			public bool figure;
			public byte[] Q_Canvas;
			public int reply_count;
		}

		/// <summary>
		/// One answer or question delivered to a receiver. A_Canvas is set only when figure is
		/// true, whichever table the row came from.
		/// </summary>
		public struct RecQ_Struct
		{
			public int questionID;
			public string proposer;
			public string description;
			public bool figure;
			public byte[] A_Canvas;
		}

		/// <summary>
		/// A questionID paired with its current vote_count on the server, returned only for counts
		/// the client has out of date.
		/// </summary>
		public struct Vote_Struct
		{
			public int questionID;
			public int vote_count;
		}

		/// <summary>
		/// cur_AnsIndex and cur_QuesIndex are the numbers of Answers and Questions rows the client
		/// already holds for this receiver and classID.
		/// </summary>
		[WebMethod]
		public RecQ_Struct[] UpdateReceivedQuestion(string receiver, int classID, 
													int cur_AnsIndex, int cur_QuesIndex)
		{			
			return UpdateDbReceivedQuestion(receiver, classID, 
				       cur_AnsIndex, cur_QuesIndex);
		}

		/// <summary>
		/// cur_Aindex is the number of this proposer's questions the client already holds.
		/// </summary>
		[WebMethod]
		public AskQ_Struct[] UpdateAskedQuestion(string proposer, int classID, int cur_Aindex)
		{
			return UpdateDbAskedQuestion(proposer, classID, cur_Aindex);
		}

		/// <summary>
		/// Uses AskQ_Struct for public questions. receiver carries the proposer column and
		/// reply_count carries vote_count.
		/// </summary>
		[WebMethod]
		public AskQ_Struct[] UpdateVoting(int classID, int cur_Aindex)
		{
			return UpdateDbVoting(classID, cur_Aindex);
		}

		/// <summary>
		/// The client sends the question IDs and vote counts it holds, and gets back only the
		/// entries whose count has changed.
		/// </summary>
		[WebMethod]
		public Vote_Struct[] UpdateCount(int classID, int[] question_list, int[] count_list, int question_num)
		{
			return UpdateDbCount(classID, question_list, count_list, question_num);
		}

		private static RecQ_Struct[] UpdateDbReceivedQuestion(string receiver, int classID, 
															  int cur_AnsIndex, int cur_QuesIndex)
		{
			RecQ_Struct[] recQ_struct;
			OleDbConnection conn = new OleDbConnection(ConnStr);
			conn.Open();
			string cmdStr;

			// classID is an int, so concatenating it cannot change the statement. The string
			// receiver is bound as a parameter instead, with null sent as an empty string.
			cmdStr = "SELECT questionID, proposer, A_description, A_figure, A_Canvas "
				+ "FROM Answers WHERE receiver=@receiver and classID=" + classID;
			OleDbDataAdapter dbDa = new OleDbDataAdapter(cmdStr, conn);
			OleDbParameter paramReceiver = new OleDbParameter("@receiver", OleDbType.VarWChar);
			paramReceiver.Value = receiver == null ? "" : receiver;
			dbDa.SelectCommand.Parameters.Add(paramReceiver);
			DataSet dbDset= new DataSet();
			dbDa.Fill(dbDset, "Answers");

			cmdStr = "SELECT questionID, proposer, Q_description, Q_figure, Q_Canvas "
				+ "FROM Questions WHERE receiver=@receiver and classID=" + classID;
			dbDa = new OleDbDataAdapter(cmdStr, conn);
			paramReceiver = new OleDbParameter("@receiver", OleDbType.VarWChar);
			paramReceiver.Value = receiver == null ? "" : receiver;
			dbDa.SelectCommand.Parameters.Add(paramReceiver);
			dbDa.Fill(dbDset, "Questions");
			
			DataTable dbTable_Ans = dbDset.Tables["Answers"];
			DataTable dbTable_Ques = dbDset.Tables["Questions"];
			conn.Close();
			
			// Both tables have exactly the expected row counts, so there is nothing new and a
			// single status element is returned instead of an empty array.
			if(dbTable_Ans.Rows.Count == cur_AnsIndex && dbTable_Ques.Rows.Count == cur_QuesIndex)
			{
				recQ_struct = new RecQ_Struct[1];
				recQ_struct[0].description = "NEWS server: no further replies";
			}
			else if(dbTable_Ans.Rows.Count >= cur_AnsIndex && dbTable_Ques.Rows.Count >= cur_QuesIndex)
			{
				// For example, with 5 Answers rows, 3 Questions rows and indexes 2 and 3, the size
				// is 5-2+3-3 = 3, filled from Answers rows 2..4 and no Questions rows. Answers
				// always come first in the array.
				recQ_struct = new RecQ_Struct[dbTable_Ans.Rows.Count - cur_AnsIndex 
					+ dbTable_Ques.Rows.Count - cur_QuesIndex];
				
				int tmp = 0;
				for(int i=cur_AnsIndex; i < dbTable_Ans.Rows.Count; i++)
				{
					recQ_struct[tmp].questionID =(int)dbTable_Ans.Rows[i][0];
					recQ_struct[tmp].proposer = dbTable_Ans.Rows[i][1].ToString();
					recQ_struct[tmp].description = dbTable_Ans.Rows[i][2].ToString();
					// The casts assume questionID is an integer column and the figure column is
					// boolean. The canvas cast runs only when figure is true, so a missing drawing
					// is never cast.
					recQ_struct[tmp].figure = (bool)dbTable_Ans.Rows[i][3];
					if(recQ_struct[tmp].figure)
						recQ_struct[tmp].A_Canvas = (byte[])dbTable_Ans.Rows[i][4];
					tmp++;
				}

				// tmp carries on from the answers loop, so question rows are placed straight after
				// the answer rows.
				for(int i=cur_QuesIndex; i < dbTable_Ques.Rows.Count; i++)
				{
					recQ_struct[tmp].questionID =(int)dbTable_Ques.Rows[i][0];
					recQ_struct[tmp].proposer = dbTable_Ques.Rows[i][1].ToString();
					recQ_struct[tmp].description = dbTable_Ques.Rows[i][2].ToString();
					recQ_struct[tmp].figure = (bool)dbTable_Ques.Rows[i][3];
					if(recQ_struct[tmp].figure)
						recQ_struct[tmp].A_Canvas = (byte[])dbTable_Ques.Rows[i][4];
					tmp++;
				}
			}
			else
			{
				// Reached when either table now has fewer rows than the client's index, for
				// example after deletions.
				recQ_struct = new RecQ_Struct[1];
				recQ_struct[0].description = "NEWS server: crash in ReceivedQuestion()";
			}
			
			return recQ_struct;
		}

		private static AskQ_Struct[] UpdateDbAskedQuestion(string proposer, int classID, int cur_Aindex)
		{
			AskQ_Struct[] askQ_struct;
			OleDbConnection conn = new OleDbConnection(ConnStr);
			string cmdStr = "SELECT questionID, receiver, Q_description, Q_figure, Q_Canvas, reply_count "
				+ "FROM Questions WHERE classID=" + classID + " and proposer=@proposer";

			conn.Open();
			OleDbDataAdapter dbDa_Q = new OleDbDataAdapter(cmdStr, conn);
			OleDbParameter paramProposer = new OleDbParameter("@proposer", OleDbType.VarWChar);
			paramProposer.Value = proposer == null ? "" : proposer;
			dbDa_Q.SelectCommand.Parameters.Add(paramProposer);
			DataSet dbDset= new DataSet();
			dbDa_Q.Fill(dbDset, "Questions");
			DataTable dbTable_Q = dbDset.Tables["Questions"];
			conn.Close();

			// Same protocol as UpdateDbReceivedQuestion with a single index. An equal count means
			// nothing is new. Because equality is handled here, the next branch needs a strict
			// greater-than.
			if(dbTable_Q.Rows.Count == cur_Aindex)
			{
				askQ_struct = new AskQ_Struct[1];
				askQ_struct[0].description = "NEWS server: no further questions";
			}
			else if(dbTable_Q.Rows.Count > cur_Aindex)
			{
				// For example, with 7 rows and cur_Aindex 4, rows 4, 5 and 6 are returned in a
				// 3-element array.
				askQ_struct = new AskQ_Struct[dbTable_Q.Rows.Count - cur_Aindex];
				
				int tmp = 0;
				for(int i=cur_Aindex; i < dbTable_Q.Rows.Count; i++)
				{
					askQ_struct[tmp].questionID = (int)dbTable_Q.Rows[i][0];
					askQ_struct[tmp].receiver = dbTable_Q.Rows[i][1].ToString();
					askQ_struct[tmp].description = dbTable_Q.Rows[i][2].ToString();
					askQ_struct[tmp].figure = (bool)dbTable_Q.Rows[i][3];
					if(askQ_struct[tmp].figure)
						askQ_struct[tmp].Q_Canvas = (byte[])dbTable_Q.Rows[i][4];
					// reply_count is read here so the proposer can see that AnswerQuestion has
					// added replies, even for questions already received.
					askQ_struct[tmp].reply_count = (int)dbTable_Q.Rows[i][5];
					tmp++;
				}
			}
			else
			{
				askQ_struct = new AskQ_Struct[1];
				askQ_struct[0].description = "NEWS server: crash in AskedQuestion()";
			}

			return askQ_struct;
		}

		private static AskQ_Struct[] UpdateDbVoting(int classID, int cur_Aindex)
		{
			AskQ_Struct[] askQ_struct;
			OleDbConnection conn = new OleDbConnection(ConnStr);
			// No proposer filter applies, so every public question in the class is included,
			// regardless of who asked it.
			string cmdStr = "SELECT questionID, proposer, Q_description, Q_figure, Q_Canvas, vote_count "
				+ "FROM PublicQuestions WHERE classID=" + classID;

			conn.Open();
			OleDbDataAdapter dbDa_Q = new OleDbDataAdapter(cmdStr, conn);
			DataSet dbDset= new DataSet();
			dbDa_Q.Fill(dbDset, "PublicQuestions");
			DataTable dbTable_Q = dbDset.Tables["PublicQuestions"];
			conn.Close();

			if(dbTable_Q.Rows.Count == cur_Aindex)
			{
				askQ_struct = new AskQ_Struct[1];
				askQ_struct[0].description = "NEWS server: no further votings";
			}
			else if(dbTable_Q.Rows.Count > cur_Aindex)
			{
				askQ_struct = new AskQ_Struct[dbTable_Q.Rows.Count - cur_Aindex];
				
				int tmp = 0;
				for(int i=cur_Aindex; i < dbTable_Q.Rows.Count; i++)
				{
					askQ_struct[tmp].questionID = (int)dbTable_Q.Rows[i][0];
					// The proposer column is stored in receiver, because AskQ_Struct has no
					// proposer field.
					askQ_struct[tmp].receiver = dbTable_Q.Rows[i][1].ToString();
					askQ_struct[tmp].description = dbTable_Q.Rows[i][2].ToString();
					askQ_struct[tmp].figure = (bool)dbTable_Q.Rows[i][3];
					if(askQ_struct[tmp].figure)
						askQ_struct[tmp].Q_Canvas = (byte[])dbTable_Q.Rows[i][4];
					// vote_count is stored in reply_count, which lets the client compare it later
					// through UpdateCount.
					askQ_struct[tmp].reply_count = (int)dbTable_Q.Rows[i][5];
					tmp++;
				}
			}
			else
			{
				askQ_struct = new AskQ_Struct[1];
				askQ_struct[0].description = "NEWS server: crash in Voting()";
			}

			return askQ_struct;
		}

		private static Vote_Struct[] UpdateDbCount(int classID, int[] question_list, int[] count_list, int question_num)
		{
			OleDbConnection conn = new OleDbConnection(ConnStr);
			conn.Open();
			string cmdStr = "SELECT questionID, vote_count "
				+ "FROM PublicQuestions WHERE classID=" + classID;
			OleDbDataAdapter dbDa = new OleDbDataAdapter(cmdStr, conn);
			DataSet dbDset= new DataSet();
			dbDa.Fill(dbDset, "PublicQuestions");
			
			DataTable dbTable_Q = dbDset.Tables["PublicQuestions"];

			conn.Close();

			// listNum is clamped to the shorter array and then to question_num if that is smaller.
			// For example, lengths 4 and 3 with question_num 2 give 2. A negative question_num
			// gives 0, and null arrays give 0.
			int listNum = 0;
			if(question_list != null && count_list != null)
				listNum = Math.Min(question_list.Length, count_list.Length);
			if(question_num < listNum)
				listNum = Math.Max(question_num, 0);

			// The array is sized for the worst case, where every entry changed, and trimmed after
			// the loop.
			Vote_Struct[] tmp_voteStruct = new Vote_Struct[listNum];
			
			int realNum=0;
			for(int i=0; i < listNum; i++)
			{
				// DataTable.Select filters the rows already in memory, with no new query. IDs the
				// client sends that are not in this class match no row and are skipped.
				DataRow[] dbRows = dbTable_Q.Select("questionID=" + question_list[i].ToString());
				if(dbRows.Length == 0)
					continue;
				// For example, if the client sends IDs [7,9] with counts [3,5] and the server has
				// 7→3 and 9→6, only {9,6} is returned.
				if((int)dbRows[0][1] != count_list[i])
				{
					tmp_voteStruct[realNum].questionID = (int)dbRows[0][0];
					tmp_voteStruct[realNum++].vote_count = (int)dbRows[0][1];
				} // if
			} // for
			
			// The result is copied into an exact-size array so the client gets no default (0,0)
			// entries. If nothing changed, it gets an empty array.
			Vote_Struct[] voteStruct = new Vote_Struct[realNum];
			for(int i=0; i < realNum; i++)
				voteStruct[i] = tmp_voteStruct[i];
			
			return voteStruct;
		}

		[WebMethod]
		public void ProposeQuestion(string proposer, string receiver, int classID, string Q_description,
									bool isDrawed, byte[] Q_Canvas, bool isPublicQues)
		{
			OleDbConnection conn = new OleDbConnection(ConnStr);
			conn.Open();
			string cmdStr;
			// isPublicQues chooses the table. PublicQuestions rows are the ones served by
			// UpdateDbVoting and counted by VoteQuestion.
			if(isPublicQues)
				cmdStr = "INSERT INTO PublicQuestions (classID,proposer,receiver,Q_description,Q_figure,Q_Canvas) "
					   + "VALUES ( @classID, @proposer, @receiver, @Q_description"
					   + ", @isDrawed, @Q_Canvas)";
			
			else
				cmdStr = "INSERT INTO Questions (classID,proposer,receiver,Q_description,Q_figure,Q_Canvas) "
					   + "VALUES ( @classID, @proposer, @receiver, @Q_description"
					   + ", @isDrawed, @Q_Canvas)";
			
			// OleDb binds parameters by position, not by name, so the Add calls below must follow
			// the order of the placeholders in the VALUES list.
			OleDbCommand cmd = new OleDbCommand(cmdStr, conn);
			
			OleDbParameter param1 = new OleDbParameter("@classID", OleDbType.Integer);
			OleDbParameter paramProposer = new OleDbParameter("@proposer", OleDbType.VarWChar);
			OleDbParameter paramReceiver = new OleDbParameter("@receiver", OleDbType.VarWChar);
			OleDbParameter paramDescription = new OleDbParameter("@Q_description", OleDbType.LongVarWChar);
			OleDbParameter param2 = new OleDbParameter("@isDrawed", OleDbType.Boolean);
			OleDbParameter param3 = new OleDbParameter("@Q_Canvas", OleDbType.VarBinary);
			
			param1.Value = classID;
			// Null strings become empty strings, because the OleDb provider rejects a parameter
			// whose Value is null.
			paramProposer.Value = proposer == null ? "" : proposer;
			paramReceiver.Value = receiver == null ? "" : receiver;
			paramDescription.Value = Q_description == null ? "" : Q_description;
			
			if(isDrawed)
				param2.Value = true;
			else
				param2.Value = false;
			
			// Q_Canvas is passed as given, with no null substitution.
			param3.Value = Q_Canvas; 
			
			cmd.Parameters.Add(param1);
			cmd.Parameters.Add(paramProposer);
			cmd.Parameters.Add(paramReceiver);
			cmd.Parameters.Add(paramDescription);
			cmd.Parameters.Add(param2);
			cmd.Parameters.Add(param3);
			cmd.ExecuteNonQuery();

			conn.Close();
		}

		[WebMethod]
		public void AnswerQuestion(int questionID, int classID, string proposer,
								   string receiver, string A_description,
								   bool isDrawed, byte[] A_Canvas)
		{
			OleDbConnection conn = new OleDbConnection(ConnStr);
			conn.Open();

			// The current reply_count is read first and written back incremented. If the
			// questionID has no Questions row, Rows[0] throws, so neither the update nor the
			// answer insert runs.
			string cmdStr = "SELECT reply_count FROM Questions WHERE questionID=" + questionID;
			OleDbDataAdapter dbDa = new OleDbDataAdapter(cmdStr, conn);
			DataSet dbDset= new DataSet();
			dbDa.Fill(dbDset, "Reply");
			
			cmdStr = "UPDATE Questions SET reply_count=@reply WHERE questionID=" + questionID;
			OleDbCommand cmd = new OleDbCommand(cmdStr, conn);
			OleDbParameter param1 = new OleDbParameter("@reply", OleDbType.Integer);
			// For example, a stored reply_count of 2 is written back as 3. UpdateDbAskedQuestion
			// returns this value to the proposer.
			param1.Value = (int)dbDset.Tables["Reply"].Rows[0][0]+1;
			cmd.Parameters.Add(param1);
			cmd.ExecuteNonQuery();
			// update end 

			cmdStr = "INSERT INTO Answers (questionID, classID, proposer, receiver, A_description, "
				+ "A_figure, A_Canvas) VALUES ( @questionID, @classID, @proposer, @receiver"
				+ ", @A_description, @isDrawed, @Canvas)";
			// The answer row is inserted only after the counter update succeeds, and
			// UpdateDbReceivedQuestion later returns it to the receiver.
			cmd = new OleDbCommand(cmdStr, conn);

			OleDbParameter param2 = new OleDbParameter("@questionID", OleDbType.Integer);
			OleDbParameter param3 = new OleDbParameter("@classID", OleDbType.Integer);
			OleDbParameter paramProposer = new OleDbParameter("@proposer", OleDbType.VarWChar);
			OleDbParameter paramReceiver = new OleDbParameter("@receiver", OleDbType.VarWChar);
			OleDbParameter paramDescription = new OleDbParameter("@A_description", OleDbType.LongVarWChar);
			OleDbParameter param4 = new OleDbParameter("@isDrawed", OleDbType.Boolean);
			OleDbParameter param5 = new OleDbParameter("@Canvas", OleDbType.VarBinary);

			param2.Value = questionID;
			param3.Value = classID;
			paramProposer.Value = proposer == null ? "" : proposer;
			paramReceiver.Value = receiver == null ? "" : receiver;
			paramDescription.Value = A_description == null ? "" : A_description;
			if(isDrawed)
				param4.Value = true;
			else
				param4.Value = false;
			param5.Value = A_Canvas;

			// The Add order matches the placeholder order in the INSERT, because OleDb matches
			// parameters by position.
			cmd.Parameters.Add(param2);
			cmd.Parameters.Add(param3);
			cmd.Parameters.Add(paramProposer);
			cmd.Parameters.Add(paramReceiver);
			cmd.Parameters.Add(paramDescription);
			cmd.Parameters.Add(param4);
			cmd.Parameters.Add(param5);
			cmd.ExecuteNonQuery();

			conn.Close();
		}

		[WebMethod]
		public void VoteQuestion(int questionID)
		{
			OleDbConnection conn = new OleDbConnection(ConnStr);
			conn.Open();

			// Same read-then-increment pattern as AnswerQuestion. An unknown questionID makes
			// Rows[0] throw, and nothing is updated.
			string cmdStr = "SELECT vote_count FROM PublicQuestions WHERE questionID=" + questionID;
			OleDbDataAdapter dbDa = new OleDbDataAdapter(cmdStr, conn);
			DataSet dbDset= new DataSet();
			dbDa.Fill(dbDset, "Vote");
			
			cmdStr = "UPDATE PublicQuestions SET vote_count=@vote WHERE questionID=" + questionID;
			OleDbCommand cmd = new OleDbCommand(cmdStr, conn);
			OleDbParameter param1 = new OleDbParameter("@vote", OleDbType.Integer);
			// For example, a stored vote_count of 4 is written back as 5. UpdateDbCount later
			// reports the new value to clients holding 4.
			param1.Value = (int)dbDset.Tables["Vote"].Rows[0][0]+1;
			cmd.Parameters.Add(param1);
			cmd.ExecuteNonQuery();

			conn.Close();
		}

		[WebMethod]
		public byte[] GetCanvas(int questionID,	string type)
		{
			string table;
			OleDbConnection conn = new OleDbConnection(ConnStr);
			// Only the exact value "Question" selects Q_Canvas. Any other string selects A_Canvas,
			// and a null type throws before the connection opens.
			if(type.CompareTo("Question") == 0)
				table = "Q_Canvas";
			else 
				table = "A_Canvas";

			string cmdStr;
			// table is always one of the two fixed column names above, and questionID is an int,
			// so neither can alter the query shape.
			cmdStr = "SELECT " + table + " FROM Q_A WHERE questionID=" + questionID;

			conn.Open();
			OleDbDataAdapter dbDa = new OleDbDataAdapter(cmdStr, conn);
			DataSet dbDset= new DataSet();
			dbDa.Fill(dbDset, "Q_A");
			conn.Close();
			
			// The method returns null when no row matches. It also returns null when the value is
			// not a byte array, such as DBNull, because "as" gives null instead of throwing.
			return dbDset.Tables["Q_A"].Rows.Count == 0 ? null : dbDset.Tables["Q_A"].Rows[0][0] as byte[];
		}
	}
}

/*
 * Exercises the login, question, quiz, slide and whiteboard services by calling their classes
 * in-process, against databases that Db.Fresh rebuilds in each test's constructor. Where a service
 * keeps state of its own, the constructor clears that too, since fresh files alone leave it. The
 * asserts pin down the services' answer codes, sentinel rows and numbering.
 */
using System.Linq;
using Xunit;
using QuizData = Quiz_WebService.Quiz_Server.QuizData;
using QuizAns = Quiz_WebService.Quiz_Server.QuizAns;

namespace Tests
{
	public class LoginTests
	{
		readonly Login.Login service = new Login.Login();

		public LoginTests()
		{
			Db.Fresh();
			// Online users persist in the service between tests. As the second test shows, destroy
			// with "teacher" empties the list, while "amy" leaves it as it is.
			service.destroy("teacher");
		}

		[Fact]
		public void LoginAnswersByPasswordTeacherAndOnlineState()
		{
			// Login codes, as traced here: 0 for a bad or empty login and 1 on admission. 2 means
			// no teacher is online and does not admit the user, since Amy's next login gives 1,
			// not 3. 3 means the user is already online. So the count ends at 2: Larkin and Amy.
			Assert.Equal(0, service.login("Amy", "wrong"));
			Assert.Equal(0, service.login("", ""));
			Assert.Equal(2, service.login("Amy", "amy"));
			Assert.Equal(1, service.login("Larkin", "teacher"));
			Assert.Equal(1, service.login("Amy", "amy"));
			Assert.Equal(3, service.login("Amy", "amy"));
			Assert.Equal(2, service.online_Num());
		}

		[Fact]
		public void LogoutAckUserListAndDestroy()
		{
			service.login("Larkin", "teacher");
			service.login("Amy", "amy");
			service.logout("Amy");
			Assert.Equal(1, service.online_Num());
			Assert.Equal(1, service.login("Amy", "amy"));
			service.ack("Amy");
			service.ack("Larkin");
			Assert.Equal(2, service.online_Num());
			Login.Login.UserList[] list = service.GetUserList();
			Assert.Contains(list, u => u.UserID == "Amy" && u.online);
			Assert.Contains(list, u => u.UserID == "Ben" && !u.online);
			// An unknown user in logout or ack changes nothing and throws nothing.
			service.logout("Nobody");
			service.ack("Nobody");
			service.logout("Larkin");
			// With Larkin gone, Ben gets 2 and stays offline, so only Amy is online.
			// destroy("amy") leaves the count at 1, destroy("teacher") takes it to 0, and a later
			// logout of Amy must not fail.
			Assert.Equal(2, service.login("Ben", "ben"));
			service.destroy("amy");
			Assert.Equal(1, service.online_Num());
			service.destroy("teacher");
			Assert.Equal(0, service.online_Num());
			service.logout("Amy");
		}
	}

	public class QATests
	{
		readonly QA_WebService.QA_Server service = new QA_WebService.QA_Server();

		public QATests()
		{
			Db.Fresh();
		}

		[Fact]
		public void ProposedQuestionsReachProposerAndReceiver()
		{
			service.ProposeQuestion("Amy", "Larkin", 1, "Why?", true, new byte[] { 1, 2 }, false);
			service.ProposeQuestion("Ben", "Larkin", 1, "For all?", false, null, true);
			// With 0, Amy sees only her own question and not Ben's. With 1, past its id, she gets
			// a single sentinel row whose description says there is nothing more.
			QA_WebService.QA_Server.AskQ_Struct[] asked = service.UpdateAskedQuestion("Amy", 1, 0);
			Assert.Equal("Larkin", asked.Single().receiver);
			Assert.Equal("Why?", asked[0].description);
			Assert.Equal(new byte[] { 1, 2 }, asked[0].Q_Canvas);
			Assert.Equal("NEWS server: no further questions", service.UpdateAskedQuestion("Amy", 1, 1).Single().description);
			// Larkin receives Amy's question but not Ben's, whose final true puts it among the
			// votings, as the last test shows. Raising the fourth argument to 1 brings the reply
			// sentinel.
			QA_WebService.QA_Server.RecQ_Struct[] received = service.UpdateReceivedQuestion("Larkin", 1, 0, 0);
			Assert.Equal("Amy", received.Single().proposer);
			Assert.Equal(asked[0].questionID, received[0].questionID);
			Assert.Equal("NEWS server: no further replies", service.UpdateReceivedQuestion("Larkin", 1, 0, 1).Single().description);
		}

		[Fact]
		public void AnswerRaisesReplyCountReachesProposerAndKeepsCanvases()
		{
			service.ProposeQuestion("Amy", "Larkin", 1, "Why?", true, new byte[] { 1 }, false);
			int id = service.UpdateAskedQuestion("Amy", 1, 0)[0].questionID;
			service.AnswerQuestion(id, 1, "Larkin", "Amy", "Because", true, new byte[] { 2 });
			Assert.Equal(1, service.UpdateAskedQuestion("Amy", 1, 0)[0].reply_count);
			// In the row Amy receives, the answerer stands in the proposer field. Each canvas is
			// fetched by question id with the word Question or Answer.
			QA_WebService.QA_Server.RecQ_Struct answer = service.UpdateReceivedQuestion("Amy", 1, 0, 0).Single();
			Assert.Equal("Because", answer.description);
			Assert.Equal("Larkin", answer.proposer);
			Assert.Equal(new byte[] { 1 }, service.GetCanvas(id, "Question"));
			Assert.Equal(new byte[] { 2 }, service.GetCanvas(id, "Answer"));
		}

		[Fact]
		public void VotesAreCountedAndChangedCountsReported()
		{
			service.ProposeQuestion("Amy", "Larkin", 1, "For all?", false, null, true);
			int id = service.UpdateVoting(1, 0).Single().questionID;
			Assert.Equal("NEWS server: no further votings", service.UpdateVoting(1, 1).Single().description);
			service.VoteQuestion(id);
			service.VoteQuestion(id);
			// For a voting question, reply_count carries the vote total.
			Assert.Equal(2, service.UpdateVoting(1, 0)[0].reply_count);
			// UpdateCount takes ids with the counts the caller already knows and returns only the
			// rows that differ: a known 0 against 2 votes gives one row, and a known 2 gives none.
			QA_WebService.QA_Server.Vote_Struct vote = service.UpdateCount(1, new int[] { id }, new int[] { 0 }, 1).Single();
			Assert.Equal(id, vote.questionID);
			Assert.Equal(2, vote.vote_count);
			Assert.Empty(service.UpdateCount(1, new int[] { id }, new int[] { 2 }, 1));
		}
	}

	public class QuizTests
	{
		readonly Quiz_WebService.Quiz_Server service = new Quiz_WebService.Quiz_Server();

		public QuizTests()
		{
			Db.Fresh();
		}

		QuizData Question(int num, string question)
		{
			return new QuizData { OwnerID = "Larkin", QuizGroup = "G", Num = num, Question = question };
		}

		[Fact]
		public void AddQuizDataNumbersNewQuestionsAndReplacesGivenOnes()
		{
			// Num 0 adds the group's next question, here 1 and then 2. A non-zero Num overwrites
			// that question, so question 1 becomes 3+3? while 2 keeps its picture. An unknown
			// group gives null rather than an empty array.
			Assert.True(service.AddQuizData(Question(0, "1+1?")));
			QuizData picture = Question(0, "2+2?");
			picture.Havepics = true;
			picture.Picture = new byte[] { 7 };
			Assert.True(service.AddQuizData(picture));
			Assert.True(service.AddQuizData(Question(1, "3+3?")));
			QuizData[] quiz = service.GetQuizData("Larkin", "G");
			Assert.Equal(new[] { 2, 1 }, quiz.Select(q => q.Num));
			Assert.Equal(new byte[] { 7 }, quiz[0].Picture);
			Assert.Equal("3+3?", quiz[1].Question);
			Assert.Null(quiz[1].Picture);
			Assert.Equal(System.DateTime.Today, quiz[1].UpdateTime.Date);
			Assert.Null(service.GetQuizData("Larkin", "other"));
		}

		[Fact]
		public void ScheduleGivesEachQuizTheNextTime()
		{
			service.AddQuizData(Question(0, "a"));
			service.AddQuizData(Question(0, "b"));
			// These land under class 1, and each class numbers its own times: class 1 gets 1 and
			// 2, class 2 starts again at 1, and the next class 1 entry gets 3.
			Assert.True(service.AddQuizSch(Question(1, "")));
			Assert.True(service.AddQuizSch(Question(2, "")));
			Assert.Equal(new[] { 1, 2 }, service.GetQuizSch(0, 1).Select(q => q.TimeNum));
			QuizData otherClass = Question(1, "");
			otherClass.ClassID = 2;
			Assert.True(service.AddQuizSch(otherClass));
			Assert.True(service.AddQuizSch(Question(1, "")));
			// The first argument acts as the last time number seen, so 2 returns only the entry at
			// time 3, which schedules question a.
			QuizData later = service.GetQuizSch(2, 1).Single();
			Assert.Equal("a", later.Question);
			Assert.Equal(3, later.TimeNum);
			Assert.Equal(1, service.GetQuizSch(0, 2).Single().TimeNum);
		}

		[Fact]
		public void AnswersAreCountedAndClearedByClass()
		{
			service.AddQuizData(Question(0, "a"));
			service.AddQuizSch(Question(1, ""));
			// Three correct answers are sent but the total is 2, so Amy's second answer adds
			// nothing; Ben's gives the 1 wrong.
			foreach (string student in new[] { "Amy", "Ben", "Cindy", "Amy" })
				Assert.True(service.SendAns(new QuizAns { OwnerID = "Larkin", QuizGroup = "G", Num = 1, StudentID = student, Correct = student != "Ben" }));
			Quiz_WebService.Quiz_Server.AnsStat[] stat = service.GetAnsStat(1);
			Assert.Equal(2, stat.Single(s => s.Correct).Total);
			Assert.Equal(1, stat.Single(s => !s.Correct).Total);
			Assert.True(service.ClearDatabase(1));
			Assert.Null(service.GetAnsStat(1));
			Assert.Null(service.GetQuizSch(0, 1));
		}
	}

	public class SlideTests
	{
		[Fact]
		public void SetSlideDataUpdatesOnlyAClassWithARow()
		{
			Db.Fresh();
			SlideWebService.SlideWebServer service = new SlideWebService.SlideWebServer();
			// Class 1 reads back its three values. Class 2's call leaves nothing, and reading
			// class 2 gives zeros.
			service.SetSlideData(3, 4, 5, 1);
			service.SetSlideData(6, 7, 8, 2);
			SlideWebService.SlideWebServer.SlideData data = service.GetSlideData(1);
			Assert.Equal(new[] { 3, 4, 5 }, new[] { data.ID, data.PageNum, data.Type });
			data = service.GetSlideData(2);
			Assert.Equal(new[] { 0, 0, 0 }, new[] { data.ID, data.PageNum, data.Type });
		}
	}

	public class WBTests
	{
		readonly WB_WebService.WB_Server service = new WB_WebService.WB_Server();

		public WBTests()
		{
			Db.Fresh();
			// Reset clears the service's own board state. The first test shows that numbering
			// carries on after it, with 3 following 1 and 2.
			service.Reset();
		}

		// How many times this process has the WB database open.
		static int OpenFiles()
		{
			System.Diagnostics.Process ls = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("ls", "-l /proc/" + System.Diagnostics.Process.GetCurrentProcess().Id + "/fd/") { RedirectStandardOutput = true, UseShellExecute = false });
			return ls.StandardOutput.ReadToEnd().Split('\n').Count(line => line.EndsWith(System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("INETPUB"), "wb.mdb")));
		}

		[Fact]
		public void BoardsAreListedFromAnIndexAndNumberedOnAfterReset()
		{
			Assert.Equal(1, service.IntializeWB("Larkin", "Math"));
			Assert.Equal(2, service.IntializeWB("Amy", "Art"));
			// UpdateWB returns the boards with ids above its argument, or a single row with wbID
			// -1 when there are none.
			Assert.Equal(2, service.UpdateWB(0).Length);
			WB_WebService.WB_Server.WBInfor_Struct board = service.UpdateWB(1).Single();
			Assert.Equal(new object[] { 2, "Amy", "Art" }, new object[] { board.wbID, board.activator, board.wbName });
			Assert.Equal(-1, service.UpdateWB(2).Single().wbID);
			Assert.Equal(0, OpenFiles());
			service.Reset();
			Assert.Equal(3, service.IntializeWB("Larkin", "Again"));
		}

		[Fact]
		public void JoinListsAMemberOnce()
		{
			int id = service.IntializeWB("Larkin", "Math");
			service.JoinWB(id, "Amy");
			service.JoinWB(id, "Amy");
			service.JoinWB(id, "Larkin");
			// The activator comes first and the members follow, joined with $. A repeated join, or
			// the activator's own, adds nothing.
			Assert.Equal("Larkin$Amy", service.GetMemberList(id));
			Assert.Equal(0, OpenFiles());
		}

		[Fact]
		public void MessagesComeBackAfterTheLastIdOfTheirBoard()
		{
			service.InsertWBMsg(new byte[] { 1 }, new byte[] { 2 }, 45.6f, false, "g1", 1);
			service.InsertWBMsg(new byte[] { 3 }, new byte[] { 4 }, 150, true, "g2", 2);
			service.InsertWBMsg(new byte[] { 5 }, new byte[] { 6 }, 300, true, "g2", 1);
			WB_WebService.WB_Server.WB_Struct msg = service.UpdateWBMsg(1, 0);
			// Board 1 holds messages 1 and 3, so each parallel array has two entries and wbMsgID
			// is the last id, 3; width 45.6 comes back as 45. From 1 the reply still ends at 3;
			// from 3 it is -1.
			Assert.Equal(3, msg.wbMsgID);
			Assert.Equal(new[] { new byte[] { 1 }, new byte[] { 5 } }, msg.recData);
			Assert.Equal(new[] { new byte[] { 2 }, new byte[] { 6 } }, msg.recCol);
			Assert.Equal(new[] { 45, 300 }, msg.width);
			Assert.Equal(new[] { false, true }, msg.erase);
			Assert.Equal(new[] { "g1", "g2" }, msg.guid);
			Assert.Equal(3, service.UpdateWBMsg(1, 1).wbMsgID);
			Assert.Equal(-1, service.UpdateWBMsg(1, 3).wbMsgID);
		}

		[Fact]
		public void TheNewestFigureAfterAnIndexComesBack()
		{
			service.uploadFigure(1, 1, new byte[] { 1 });
			service.uploadFigure(1, 2, new byte[] { 2 });
			service.uploadFigure(2, 3, new byte[] { 3 });
			WB_WebService.WB_Server.WBFigure_Struct figure = service.getNewFigure(1, 0);
			// Only board 1's newest figure after the index comes back, 2 rather than 1; past it,
			// figureIndex is -1.
			Assert.Equal(2, figure.figureIndex);
			Assert.Equal(new byte[] { 2 }, figure.image);
			Assert.Equal(-1, service.getNewFigure(1, 2).figureIndex);
			Assert.Equal(0, OpenFiles());
		}
	}
}

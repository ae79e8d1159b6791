/*
 * Calls the HelloWorld methods of the quiz and slide services directly, checking the quiz's
 * placeholder answer and the slide's greeting.
 */
using Xunit;

namespace Tests
{
	public class HelloWorldTests
	{
		[Fact]
		public void QuizHelloWorldGivesAnEmptyAnswerOfClassOne()
		{
			Quiz_WebService.Quiz_Server.QuizAns ans = new Quiz_WebService.Quiz_Server().HelloWorld();
			Assert.Equal(1, ans.ClassID);
			Assert.Equal("", ans.StudentID);
			Assert.False(ans.Correct);
		}

		[Fact]
		public void SlideHelloWorld()
		{
			Assert.Equal("Hello World", new SlideWebService.SlideWebServer().HelloWorld());
		}
	}
}

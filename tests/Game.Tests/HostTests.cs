using Xunit;

public class HostTests
{
	[Fact]
	public void StartsWithTheLoaderWhichLoadsTheMainMenu()
	{
		using (var play = new Play())
		{
			Assert.Equal("loader", play.Run("scene"));
			Assert.EndsWith("loader", play.Run("wait 0.4", "scene"));
			Assert.EndsWith("mainmenu", play.Run("wait 0.2", "scene"));
		}
	}

	[Fact]
	public void AnswersAnUnknownHandlerWithAPlainMessage()
	{
		using (var play = new Play())
		{
			Assert.Equal("no handler LoaderController.Fly taking 0 argument(s)", play.Run("tap LoaderController.Fly"));
			Assert.StartsWith("unknown command", play.Run("fly"));
		}
	}
}

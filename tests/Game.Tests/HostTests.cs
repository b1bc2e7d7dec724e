/*
 * Checks that play starts in the loader scene, which passes to the main menu within 0.6 s.
 */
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
}

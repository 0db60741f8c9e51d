/*
 * Checks that TalrorixPlugin login fills UserID, MID and Ticket from GHome, and that Pay reports a
 * non-zero code. Both callbacks run before their calls return.
 */
using Xunit;

// TalrorixPlugin over the sign-in stand-in (GHome).
public class PluginTests
{
	[Fact]
	public void LoginSignsInAndPayAnswersUnpaid()
	{
		int loginCode = -99, payCode = 0;
		TalrorixPlugin.Login((code, msg) => loginCode = code);
		Assert.Equal(0, loginCode);
		Assert.Equal(GHome.UserID, TalrorixPlugin.UserID);
		Assert.Equal("&mid=" + GHome.UserID, TalrorixPlugin.MID);
		Assert.NotEqual("unity_editor_ticket", TalrorixPlugin.Ticket);

		TalrorixPlugin.Pay("order1", "stone_1", "extend", (code, msg) => payCode = code);
		Assert.NotEqual(0, payCode);
	}
}

/*
 * Checks the home tiles, ending the app with back, and the messages for a mistyped or out-of-range
 * command.
 */
using Xunit;

namespace ValviVio.Tests
{
	public class StartTests
	{
		[Fact]
		public void HomeShowsTheModulesAndEachTileOpensItsModule ()
		{
			var phone = Device.Start ();
			var home = phone.Steps ("wait 0");

			Assert.StartsWith ("HomeActivity: ValviVio", home);
			Assert.Contains ("0: CellIcon 48x48 | Lexikon\n1: CellIcon 48x48 | Visuelle Marker\n2: CellIcon 48x48 | Checklisten\n3: CellIcon 48x48 | Favoriten (disabled)\n4: CellIcon 48x48 | Info\n", home);
			// Tapping the disabled Favoriten tile leaves home unchanged.
			Assert.Equal (home, phone.Run ("tap 3"));
			Assert.StartsWith ("MarkerListActivity: Visuelle Marker", phone.Run ("tap 1"));
			Assert.Equal (home, phone.Run ("back"));
			Assert.StartsWith ("ChecklistRootActivity: Checklists", phone.Run ("tap 2"));
			Assert.StartsWith ("AboutActivity: Info", phone.Steps ("back", "tap 4"));
			// Back from home ends the app. Any later command prints this ending line, and Ended
			// turns true.
			Assert.Equal ("the app has ended\n", phone.Steps ("back", "back"));
			Assert.True (phone.Ended);
		}

		[Fact]
		public void AMistypedCommandOrANumberOutOfRangeSaysSoAndChangesNothing ()
		{
			var phone = Device.Start ();

			// Each bad command returns only its message. The final check shows that home is still
			// on top.
			Assert.Equal ("unknown command: tip 0", phone.Run ("tip 0"));
			Assert.Equal ("no row 5", phone.Run ("tap 5"));
			Assert.Equal ("no menu item 0", phone.Run ("pick 0"));
			Assert.Equal ("no link 0", phone.Run ("link 0"));
			Assert.Equal ("no view nothing", phone.Run ("click nothing"));
			Assert.Equal ("no search box is open", phone.Run ("search ka"));
			Assert.StartsWith ("HomeActivity", phone.Run ("wait 0"));
		}
	}
}

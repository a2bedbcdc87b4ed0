/*
 * Checks the options menu, the home button and the title bar. The options are read out of the
 * screen text by Menu.
 */
using System.Linq;
using Xunit;

namespace ValviVio.Tests
{
	public class NavigationTests
	{
		/// <summary>
		/// Keeps the lines starting with "menu " and takes the text after ": ". For example, "menu
		/// 0: Lexikon" becomes "Lexikon". With no menu lines it returns "".
		/// </summary>
		static string Menu (string screen)
		{
			return string.Join (", ", screen.Split ('\n').Where (l => l.StartsWith ("menu ")).Select (l => l.Substring (l.IndexOf (':') + 2)));
		}

		[Fact]
		public void TheOptionsMenuLeavesOutTheScreensOwnItemAndFollowsTheFavourites ()
		{
			var phone = Device.Start ();

			Assert.Equal ("Lexikon, Visuelle Marker, Checklisten, Info", Menu (phone.Run ("menu")));
			// On the glossary list, Suche takes the place of the screen's own Lexikon item. "click
			// overflow" opens the same menu.
			Assert.Equal ("Suche, Visuelle Marker, Checklisten, Info", Menu (phone.Steps ("pick 0", "click overflow")));
			Assert.Equal ("Lexikon, Checklisten, Info", Menu (phone.Steps ("pick 1", "menu")));
			Assert.Equal ("Lexikon, Visuelle Marker, Info", Menu (phone.Steps ("pick 1", "menu")));
			Assert.Equal ("Lexikon, Visuelle Marker, Checklisten", Menu (phone.Steps ("pick 2", "menu")));
			phone.Steps ("pick 0", "tap 0", "click favorites");
			// The Favoriten item appears only once there is at least one favourite.
			Assert.Equal ("Lexikon, Visuelle Marker, Checklisten, Info, Favoriten", Menu (phone.Run ("menu")));
			Assert.Equal ("Lexikon, Visuelle Marker, Checklisten, Info", Menu (phone.Steps ("pick 4", "menu")));
			Assert.Equal ("", Menu (phone.Run ("back")));
		}

		[Fact]
		public void TheHomeButtonClosesAScreenOpenedFromHomeAndGoesHomeFromDeeperOnes ()
		{
			var phone = Device.Start ();
			var home = phone.Run ("click home");

			Assert.StartsWith ("HomeActivity", home);
			Assert.Equal (home, phone.Steps ("tap 4", "click home"));
			// Checklists, then Info from the menu. From Info the home button goes all the way to
			// home.
			Assert.StartsWith ("HomeActivity", phone.Steps ("tap 2", "menu", "pick 2", "click home"));
			// Going back from home reaches Info, so the screens under home were kept.
			Assert.StartsWith ("AboutActivity", phone.Run ("back"));
			Assert.StartsWith ("ChecklistRootActivity", phone.Steps ("back"));
			Assert.StartsWith ("ChecklistRootActivity", phone.Steps ("tap 1", "click home"));
			Assert.StartsWith ("HomeActivity", phone.Steps ("menu", "pick 0", "click home", "click home"));
		}

		[Fact]
		public void TheTitleBarShowsEachScreensTitle ()
		{
			var phone = Device.Start ();

			foreach (var command in new [] { "wait 0", "tap 0", "tap 2", "back", "back", "tap 2", "tap 1" }) {
				var lines = phone.Run (command).Split ('\n');
				Assert.Equal (lines [0].Substring (lines [0].IndexOf (": ") + 2), lines [2]);
			}
		}
	}
}

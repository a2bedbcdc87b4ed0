/*
 * Checks screens built on WebViewActivity: the Info page's version text, audio on checklist pages,
 * and where checklist links lead. RpcPage opens up OnRpcRequest so that its splitting of rpc URLs
 * can be checked.
 */
using System.Collections.Generic;
using Android.App;
using Blendwerk;
using ValviVio.UI;
using Xunit;

namespace ValviVio.Tests
{
	public class WebPageTests
	{
		[Fact]
		public void TheInfoPageShowsTheManifestsVersion ()
		{
			var phone = Device.Start ();
			var info = phone.Run ("tap 4");

			Assert.StartsWith ("AboutActivity: Info\nhome (no image)\nInfo\n", info);
			// The version shown is the manifest's, filled into the Info page.
			Assert.Contains ("page file:///android_asset/Data/Info/index.html\nInfo Ein Glossar der Bildsprache. Version 1.0.1 Im Netz\n", info);
			// Replaces the content of the "version" element. The quote and backslash come through
			// unchanged, and the line break turns into a space in the printed text.
			phone.Top.FindViewById<BlendwerkWebView> (ValviVio.Resource.Id.webView).SetInnerHtml ("version", "Rock 'n' Roll \\ 2\r\n");
			Assert.Contains ("Bildsprache. Rock 'n' Roll \\ 2 Im Netz\n", phone.Run ("wait 0"));
		}

		[Fact]
		public void ChecklistAudioPlaysPausesAndStopsWhenTheScreenIsLeft ()
		{
			var phone = Device.Start ();
			phone.Steps ("tap 2", "tap 0");
			((WebViewActivity)phone.Top).EnableMediaPlayerJavaScriptEvents = true;

			// Opening a sound shows its controls at 0 of 1251 ms, paused. "click pause" toggles
			// play.
			Assert.EndsWith ("media controls: 0/1251 ms, paused\n", phone.Run ("link 1"));
			var playing = phone.Steps ("click pause", "wait 600");
			Assert.EndsWith ("media controls: 600/1251 ms, playing\n", playing);
			Assert.Contains ("Ton abspielen 500 ms", playing);
			// A click on the web view hides the controls, and the next click shows them again.
			// Playback goes on in between.
			Assert.DoesNotContain ("media controls", phone.Run ("click webView"));
			Assert.EndsWith ("media controls: 600/1251 ms, playing\n", phone.Run ("click webView"));
			// 600 plus 300 gives 900 ms, then pausing stops the clock, so the second wait adds
			// nothing.
			Assert.EndsWith ("media controls: 900/1251 ms, paused\n", phone.Steps ("wait 300", "click pause", "wait 300"));
			Assert.DoesNotContain ("media controls", phone.Run ("wait 3000"));

			Assert.EndsWith ("media controls: 0/1251 ms, paused\n", phone.Run ("link 2"));
			// Opening a second sound leaves one player, not two.
			Assert.Equal (1, ActivityThread.Players);
			phone.Steps ("click pause", "link 0", "wait 300");
			// Leaving for a glossary page and coming back finds the sound reset to 0 and paused.
			Assert.EndsWith ("media controls: 0/1251 ms, paused\n", phone.Run ("back"));
			// A dialog pauses the screen and leaves it without stopping it.
			phone.Steps ("click pause", "wait 300");
			phone.Top.PerformPause ();
			phone.Top.PerformResume ();
			Assert.EndsWith ("media controls: 300/1251 ms, playing\n", phone.Steps ("click pause", "wait 300"));
			Assert.StartsWith ("ChecklistRootActivity", phone.Steps ("back", "wait 300"));
			// Leaving the checklist page releases the player.
			Assert.Equal (0, ActivityThread.Players);
		}

		[Fact]
		public void ChecklistLinksRouteByKind ()
		{
			var phone = Device.Start ();
			var page = phone.Steps ("tap 2", "tap 0");

			Assert.EndsWith ("opens in another app: android.intent.action.VIEW https://example.org/dreh\n", phone.Run ("link 4"));
			Assert.StartsWith ("ChecklistPageActivity: Im Schnitt", phone.Run ("link 3"));
			Assert.Equal (page, phone.Run ("back"));
			Assert.StartsWith ("LexPageActivity: Achsensprung", phone.Run ("link 0"));
			Assert.StartsWith ("ChecklistRootActivity", phone.Steps ("back", "back"));
		}

		/// <summary>
		/// Makes the protected OnRpcRequest(string) callable through Send. Records the command and
		/// arguments that the override receives.
		/// </summary>
		class RpcPage : WebViewActivity
		{
			public string Command;
			public IDictionary<string, string> Args;

			public void Send (string url)
			{
				OnRpcRequest (url);
			}

			protected override void OnRpcRequest (string command, IDictionary<string, string> args)
			{
				Command = command;
				Args = args;
			}
		}

		[Fact]
		public void RpcArgumentsKeepOnlyPairsWithOneEqualsSign ()
		{
			var page = new RpcPage ();

			// Only "text=a" and "f=g" survive. "b=c=d", "e=" and the empty piece between "&&" are
			// all dropped.
			page.Send ("rpc:share?text=a&b=c=d&e=&&f=g");
			Assert.Equal ("share", page.Command);
			Assert.Equal (new Dictionary<string, string> { { "text", "a" }, { "f", "g" } }, page.Args);
			// A URL without a query gives an empty argument set.
			page.Send ("rpc:stop");
			Assert.Equal ("stop", page.Command);
			Assert.Empty (page.Args);
		}
	}
}

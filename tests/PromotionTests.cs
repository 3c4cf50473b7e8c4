using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

public class PromotionTests {

	// A folder that stays between this test's launches, as a phone's does.
	readonly string home = Directory.CreateTempSubdirectory ().FullName;

	/// <summary>
	/// Both icons shown at 50x50, in the form Seen prints; the tests expect these lines after the
	/// panel line.
	/// </summary>
	const string Icons = "iconOne shown 50x50\niconTwo shown 50x50\n";

	// Writes the server's answer and its images; returns the answer's file:// address.
	static string Serve (string folder, int version, bool available = true, string image = "image.png") {
		Directory.CreateDirectory (folder);
		File.WriteAllBytes (folder + "/image.png", new Texture2D (400, 250).EncodeToPNG ());
		File.WriteAllBytes (folder + "/icon1.png", new Texture2D (50, 50).EncodeToPNG ());
		File.WriteAllBytes (folder + "/icon2.png", new Texture2D (50, 50).EncodeToPNG ());
		// The version number goes into each app link, so an opened link shows whose data the scene
		// used.
		File.WriteAllText (folder + "/promo.json", $$"""
			{ "parameters": { "Version": {{version}}, "is_available": {{available.ToString ().ToLower ()}}, "App_url_1": "app1-v{{version}}", "App_url_2": "app2-v{{version}}", "App_url_3": "app3-v{{version}}",
			"image_url_dropbox_1": "file://{{folder}}/{{image}}", "image_url_dropbox_2": "file://{{folder}}/icon1.png", "image_url_dropbox_3": "file://{{folder}}/icon2.png" } }
			""");
		return "file://" + folder + "/promo.json";
	}

	// A fresh launch of the example scene; returns what it prints.
	string Launch (string server, params string[] buttons) {
		// The buttons come after the address, and the example invokes each by name after four
		// seconds of game time.
		ProcessStartInfo start = new ProcessStartInfo ("dotnet", [AppContext.BaseDirectory + "example.dll", server, .. buttons]) { RedirectStandardOutput = true };
		start.Environment ["XDG_DATA_HOME"] = home;
		using Process process = Process.Start (start);
		string output = process.StandardOutput.ReadToEnd ();
		process.WaitForExit ();
		Assert.Equal (0, process.ExitCode);
		return output;
	}

	string[] Saved => Directory.GetFiles (home + "/CrossPromotion", "*.png");

	string Unreachable => "file://" + home + "/nowhere.json";

	[Fact]
	public void IconsPulse () {
		GameObject icon = new GameObject ();
		icon.AddComponent<RotatingIconAnimation> ();
		// Run is static, so it also steps any behaviours earlier tests in this process added; the
		// scale is read after 25 frames and again after 50.
		MonoBehaviour.Run (0.5f);
		Assert.Equal (0.85f, icon.transform.localScale.x, 2);
		MonoBehaviour.Run (0.5f);
		Assert.Equal (1f, icon.transform.localScale.x, 2);
	}

	[Fact]
	public void LaunchesAreCounted () {
		// A fresh folder already prints 2 on the first launch, and each later launch adds 1.
		Assert.Contains ("After if Condition Launch Counter: 2", Launch (Unreachable));
		Assert.Contains ("After if Condition Launch Counter: 3", Launch (Unreachable));
	}

	[Fact]
	public void NewVersionIsDownloadedShownSavedAndItsLinksOpen () {
		string server = home + "/server";
		string first = Launch (Serve (server, 1));
		Assert.EndsWith ("panel shown 400x250\n" + Icons, first);
		Assert.Contains ("Interstitial ad shown", first);
		// The panel image and both icons are written to the CrossPromotion folder.
		Assert.Equal (3, Saved.Length);

		// Links ending in v2 show that the newer version replaced the stored one before the
		// buttons were pressed.
		Assert.Matches ("OpenURL app2-v2\n(.*\n)*OpenURL app3-v2\n(.*\n)*OpenURL app1-v2\npanel hidden\n" + Icons + "$",
			Launch (Serve (server, 2), "openIconOneLink", "openIconTwoLink", "openLink"));
	}

	[Fact]
	public void SameVersionOrNoServerShowsTheCacheAndOpensTheStoredLinks () {
		string server = home + "/server";
		string address = Serve (server, 1);
		Launch (address);
		// With the server's images deleted, whatever the next launches show can only come from the
		// saved copies.
		foreach (string png in Directory.GetFiles (server, "*.png"))
			File.Delete (png);

		Assert.EndsWith ("OpenURL app1-v1\npanel hidden\n" + Icons, Launch (address, "openLink"));
		// With the server unreachable, the stored v1 links still open and the cached panel is
		// shown.
		Assert.Matches ("OpenURL app2-v1\n(.*\n)*OpenURL app3-v1\npanel shown 400x250\n" + Icons + "$",
			Launch (Unreachable, "openIconOneLink", "openIconTwoLink"));
	}

	[Fact]
	public void ClosePanelHidesThePanelWithOrWithoutTheServer () {
		Assert.Contains ("panel hidden", Launch (Serve (home + "/server", 1), "closePanel"));
		Assert.Contains ("panel hidden", Launch (Unreachable, "closePanel"));
	}

	[Fact]
	public void UnavailablePromotionDownloadsNothingAndAFailedImageIsRetried () {
		Assert.EndsWith ("panel hidden\niconOne hidden\niconTwo hidden\n", Launch (Serve (home + "/off", 1, available: false)));
		Assert.Empty (Saved);

		// A missing panel image on version 2 shows only the icons, and the next launch of the same
		// version 2 then shows the panel, so the failed download was tried again.
		Assert.EndsWith ("panel hidden\n" + Icons, Launch (Serve (home + "/on", 2, image: "missing.png")));
		Assert.EndsWith ("panel shown 400x250\n" + Icons, Launch (Serve (home + "/on", 2)));
	}
}

/*
 * Checks the startup permission flow, driven by the Android SDK level and storage flags in
 * HostOptions: level 21 skips the dialog, readable storage goes straight to Intro, and unreadable
 * storage asks first, loading Intro when granted and showing a QUIT popup when denied.
 */
using UnityEngine;
using Xunit;

public class StartupTests
{
	[Fact]
	public void OldAndroidSkipsThePermissionDialogAndLoadsIntro()
	{
		using (var play = new Play())
		{
			play.Start(new HostOptions { sdkLevel = 21 });
			Assert.Contains("skipping obb permissions dialog. android sdk version: 21", play.Log);
			Assert.Contains("scene: Intro", play.Type("state"));
		}
	}

	[Fact]
	public void ReadableStorageLoadsIntroWithoutAPopup()
	{
		using (var play = new Play())
		{
			play.Start(new HostOptions { sdkLevel = 28, storageReadable = true });
			Assert.Contains("scene: Intro", play.Type("state"));
			Assert.DoesNotContain("Enable Permissions", play.Type("screen"));
		}
	}

	[Fact]
	public void UnreadableStorageAsksAndGrantedLoadsIntro()
	{
		using (var play = new Play())
		{
			play.Start(new HostOptions { sdkLevel = 28, storageReadable = false, permissionGranted = true });
			string screen = play.Type("screen");
			Assert.Contains("Txt_Title: \"Enable Permissions\"", screen);
			Assert.Contains("External Storage privileges are required", screen);
			Assert.Contains("Txt_Label: \"OK\"", screen);
			play.Type("click Btn_Confirm");
			// A short wait lets the Intro scene load after the grant before the state is read.
			play.Type("wait 0.1");
			Assert.Contains("scene: Intro", play.Type("state"));
		}
	}

	[Fact]
	public void DeniedPermissionShowsQuitPopupAndQuits()
	{
		using (var play = new Play())
		{
			play.Start(new HostOptions { sdkLevel = 28, storageReadable = false, permissionGranted = false });
			// The first Btn_Confirm answers the permission popup; on denial the QUIT popup reuses
			// the same button name, so the second click requests the quit.
			play.Type("click Btn_Confirm");
			string screen = play.Type("screen");
			Assert.Contains("you must allow permissions to continue", screen);
			Assert.Contains("Txt_Label: \"QUIT\"", screen);
			Assert.Contains("Permissions:Denied", play.Log);
			Assert.DoesNotContain("scene: Intro", play.Type("state"));
			play.Type("click Btn_Confirm");
			Assert.True(StandIn.QuitRequested);
		}
	}
}

// The player's input through the host: taps reach only the scene's shown buttons, so the game's
// gates hold; each control scheme walks with its own input.
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class HostInputTests
{
	/// <summary>
	/// An unverified player can't close the age lock, pay or take the ad reward by a command; a
	/// move button is refused while it is hidden in a fight, and the talk's next button once the
	/// talk has closed.
	/// </summary>
	[Fact]
	public void OnlyShownButtonsAreTapped()
	{
		using (HostSession s = new HostSession()) {
			s.Run("tap SaveSlotControl#0.OnClickSelect", "tap TitleControl.OnClickStart", "wait 11");
			string gates = s.Run("tap Chenmi.Hide", "tap Utils.OnBuySuccess diamond90yuan", "tap DiamondStoreControl.interstitialDidReceiveAdEvent",
				"tap DataControl.AddDiamond 50000", "tap MapControl.GetPlayerPos", "screen");
			Assert.Equal(5, Regex.Matches(gates, "no button for").Count);
			Assert.Contains("ChenmiDlg [open]", gates);
			Assert.Equal(0, (int)DataControl.Instance._diamond);
		}
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			Assert.Contains("no button for EventControl.OnClickNext", s.Run("tap EventControl.OnClickNext"));
			s.Walk("RRRRD");
			Assert.True(BattleControl.Instance._battle_all.activeSelf);
			Vector2 before = MapControl.Instance.GetPlayerPos();
			Assert.Contains("no button for TouchControl.OnTouchRight", s.Run("tap TouchControl.OnTouchRight"));
			Assert.Equal(before, MapControl.Instance.GetPlayerPos());
		}
	}

	/// <summary>
	/// Schemes 1 and 2 walk with the stick, scheme 3 with a held mouse (the way the point lies from
	/// the screen's centre), scheme 4 to a clicked tile; the stick is not shown with 3 and 4.
	/// </summary>
	[Fact]
	public void EachControlSchemeWalksWithItsOwnInput()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			Assert.Contains("player: map 0, tile (1, 7)", s.Run("screen"));
			Assert.Contains("player: map 0, tile (2, 7)", s.Run("stick 1 0 0.2", "screen"));
			s.Run("tap TouchControl.OnTouchOptionOpen", "tap OptionControl.OnTouchControlSetting", "tap OptionControl.OnChooseControl2",
				"tap OptionControl.OnTouchControlSettingClose");
			Assert.Contains("player: map 0, tile (3, 7)", s.Run("stick 0.9 0.2 0.2", "screen"));
			s.Run("tap TouchControl.OnTouchOptionOpen", "tap OptionControl.OnTouchControlSetting", "tap OptionControl.OnChooseControl3",
				"tap OptionControl.OnTouchControlSettingClose");
			Assert.Contains("no joystick on the screen", s.Run("stick 1 0 0.2"));
			Assert.Contains("player: map 0, tile (4, 7)", s.Run("mouse 600 640 0.2", "screen"));
			s.Run("tap TouchControl.OnTouchOptionOpen", "tap OptionControl.OnTouchControlSetting", "tap OptionControl.OnChooseControl4",
				"tap OptionControl.OnTouchControlSettingClose");
			Assert.Contains("player: map 0, tile (3, 8)", s.Run("mouse 310 790 0.05", "wait 1", "screen"));
		}
	}
}

// Tests of the title screen's save slots, run from the host: the data a started slot stores and
// a deleted slot leaves, as DataControl.SetupCurSaveSlot and DeleteSaveSlot define them. (The
// slot's look on the title screen: TitleJobTests.J01; the equipment detail's buy button:
// TownJobTests.J13 and BagJobTests.J21.)
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class DialogTests
{
	[Fact]
	public void TitleStartsAndDeletesTheSelectedSlot()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame(1);
			Assert.Equal(1, PlayerPrefs.GetInt("CurSaveSlotIndex", 0));
			Assert.Equal(1, PlayerPrefs.GetInt("slot_1_state", 0));
			Assert.Equal(DataControl._save_version, PlayerPrefs.GetInt("slot_1_save_version", 0));
			Assert.NotEqual(string.Empty, PlayerPrefs.GetString("slot_1_state_content", string.Empty));
			Assert.True(PlayerPrefs.HasKey("slot_1_hero0_state"));
			Assert.False(PlayerPrefs.HasKey("slot_0_state"));

			s.Run("tap TouchControl.OnTouchOptionOpen", "tap OptionControl.OnTouchHome", "wait 0.5", "tap TitleControl.OnClickDelete");
			Assert.Equal("Start", Engine.CurrentScene);
			Assert.False(PlayerPrefs.HasKey("slot_1_state"));
			Assert.False(PlayerPrefs.HasKey("slot_1_save_version"));
			Assert.False(PlayerPrefs.HasKey("slot_1_hero0_state"));
			Assert.Equal(1, PlayerPrefs.GetInt("CurSaveSlotIndex", 0));
		}
	}
}

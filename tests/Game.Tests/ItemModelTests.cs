// Tests of the game's own item and map-buffer model classes (HuFu, MapBufferManager).
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ItemModelTests {
	static MapControl MakeCharmSlots() {
		GameObject go = new GameObject("map");
		MapControl map = go.AddComponent<MapControl>();
		map._player_top_mask = new GameObject("mask").transform;
		map._hufu_states = new HuFuStateControl[6];
		for (int i = 0; i < 6; i++) {
			HuFuStateControl state = new GameObject("hufu" + i).AddComponent<HuFuStateControl>();
			state._hufu_texture = state.gameObject.AddComponent<UITexture>();
			map._hufu_states[i] = state;
		}
		return map;
	}

	[Fact]
	public void CharmIsSavedAndLoadedBackByType() {
		Engine.Reset();
		DataControl data = new GameObject("data").AddComponent<DataControl>();
		data._heros = new CharBase[0];
		MapControl map = MakeCharmSlots();
		map.AddHuFu(HuFu.SetupHuFuByType(HuFu.HuFuType.ZhanGu), 0f, 2);
		map.SetHuFuUnlocked(5, false);
		data.SaveHuFu(0f);

		MapControl loaded = MakeCharmSlots();
		data.LoadHuFu();

		HuFu hufu = loaded._hufu_states[2].GetHuFu();
		Assert.NotSame(map._hufu_states[2].GetHuFu(), hufu);
		Assert.Equal(HuFu.HuFuType.ZhanGu, hufu._type);
		Assert.Equal("ZhanGu", hufu._iconName);
		Assert.Equal(Localization.Get("hufu_ZhanGu"), hufu._descname);
		Assert.Null(loaded._hufu_states[0].GetHuFu());
		Assert.False(loaded._hufu_states[0]._locked);
		Assert.True(loaded._hufu_states[5]._locked);
	}

	[Fact]
	public void EveryCharmTypeLoadsFromItsSavedNumber() {
		foreach (HuFu.HuFuType type in System.Enum.GetValues(typeof(HuFu.HuFuType))) {
			HuFu hufu = HuFu.Load((int)type);
			Assert.Equal(type, hufu._type);
			Assert.Equal(type.ToString(), hufu._iconName);
		}
	}

	[Fact]
	public void MapBufferIsFoundUntilCleared() {
		Engine.Reset();
		MapBufferManager manager = MapBufferManager.GetInstance();
		manager.ClearBuffer();
		MapBuffer buffer = manager.AddBufferWithType(MapBuffer.MapBufferType.Invalid_escape);
		Assert.Equal(MapBuffer.MapBufferType.Invalid_escape, buffer._type);
		Assert.True(manager.HasBuffer(MapBuffer.MapBufferType.Invalid_escape));
		Assert.False(manager.HasBuffer(MapBuffer.MapBufferType.Half_attack));
		buffer._lock = true;
		Assert.False(manager.HasBuffer(MapBuffer.MapBufferType.Invalid_escape));
		buffer._lock = false;
		manager.ClearBuffer();
		Assert.False(manager.HasBuffer(MapBuffer.MapBufferType.Invalid_escape));
	}

	[Fact]
	public void InvalidRandomBufferDisablesOneInForce() {
		Engine.Reset();
		MapBufferManager manager = MapBufferManager.GetInstance();
		manager.ClearBuffer();
		manager.AddBufferWithType(MapBuffer.MapBufferType.Stun_one);
		MapBuffer locked = manager.AddBufferWithType(MapBuffer.MapBufferType.Slow_one);
		locked._lock = true;

		MapBuffer invalid = manager.InvalidRandomBuffer();
		Assert.Equal(MapBuffer.MapBufferType.Stun_one, invalid._type);
		Assert.False(manager.HasBuffer(MapBuffer.MapBufferType.Stun_one));
		Assert.Null(manager.InvalidRandomBuffer());

		locked._lock = false;
		Assert.True(manager.HasBuffer(MapBuffer.MapBufferType.Slow_one));
		manager.ClearBuffer();
	}
}

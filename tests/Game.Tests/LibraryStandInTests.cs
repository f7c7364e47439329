// Tests of the library stand-ins in stubs/ (JSONObject, iTween): only behaviour the game relies on.
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class LibraryStandInTests {
	public class Receiver : MonoBehaviour {
		public int width = -1;
		public int completed;

		void OnExpWidthUpdate(int value) {
			width = value;
		}

		void OnMoveOver() {
			completed++;
		}
	}

	[Fact]
	public void JsonRoundTripsIntsFloatsStringsAndArrays() {
		string text = "say \"hi\" \\ path\\n 中文";
		JSONObject json = new JSONObject();
		json.AddField("level", 123456);
		json.AddField("neg", -7);
		json.AddField("posx", 3.3f);
		json.AddField("small", 0.1f);
		json.AddField("name", text);
		json.AddField("dead", true);
		JSONObject list = new JSONObject(JSONObject.Type.ARRAY);
		JSONObject item = new JSONObject();
		item.AddField("id", 42);
		list.Add(item);
		JSONObject inner = new JSONObject(JSONObject.Type.ARRAY);
		inner.Add(new JSONObject("5"));
		list.Add(inner);
		json.AddField("list", list);

		string saved = json.ToString();
		Assert.Contains("\"level\":123456,", saved);
		JSONObject back = new JSONObject(saved);
		Assert.Equal(saved, back.ToString());
		Assert.Equal(123456, (int)back["level"].n);
		Assert.Equal(-7, (int)back["neg"].n);
		Assert.Equal(3.3f, back["posx"].n);
		Assert.Equal(0.1f, back.GetField("small").f);
		Assert.Equal(text, back["name"].str);
		Assert.True(back["dead"].b);
		Assert.Equal(2, back["list"].Count);
		Assert.Equal(42, (int)back["list"][0]["id"].n);
		Assert.Equal(5, (int)back["list"][1][0].n);
		Assert.Null(back["missing"]);
	}

	[Fact]
	public void JsonFromEmptyTextHasNoField() {
		JSONObject json = new JSONObject("");
		Assert.False(json.HasField("code"));
		Assert.Equal(0, json.Count);
	}

	[Fact]
	public void ValueToSendsEndValueToIntHandler() {
		Engine.Reset();
		GameObject go = new GameObject("bar");
		Receiver r = go.AddComponent<Receiver>();
		iTween.ValueTo(go, iTween.Hash("from", 0, "to", 75, "time", 0.25f, "onupdate", "OnExpWidthUpdate"));
		Engine.Run(0.5f);
		Assert.Equal(75, r.width);
	}

	[Fact]
	public void MoveToCompletesAfterItsTime() {
		Engine.Reset();
		GameObject go = new GameObject("effect");
		Receiver r = go.AddComponent<Receiver>();
		iTween.MoveTo(go, iTween.Hash("y", 10f, "islocal", true, "time", 1f, "oncomplete", "OnMoveOver"));
		Engine.Run(0.5f);
		Assert.Equal(0, r.completed);
		Engine.Run(0.7f);
		Assert.Equal(1, r.completed);
		Assert.Equal(10f, go.transform.localPosition.y);
	}
}

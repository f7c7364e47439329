// Tests of the engine stand-in (stubs/UnityEngine): the behaviour the game's logic rests on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public class EngineTests {
	static int Frame() {
		return (int)Math.Round(Time.time / Engine.FrameTime);
	}

	public class Waiter : MonoBehaviour {
		public List<int> marks = new List<int>();

		public IEnumerator Outer() {
			yield return new WaitForSeconds(0.1f);
			marks.Add(Frame());
			yield return StartCoroutine(Inner());
			marks.Add(Frame());
		}

		IEnumerator Inner() {
			yield return new WaitForSeconds(0.1f);
		}
	}

	public class Holder : MonoBehaviour {
		public static int built;
		public GameObject target;
		public List<Transform> list = new List<Transform>();
		public int value;

		public Holder() {
			built++;
		}
	}

	public class Receiver : MonoBehaviour {
		public int got = -1;

		void OnValue(int v) {
			got = v;
		}
	}

	public class Recorder : MonoBehaviour {
		public List<string> log = new List<string>();

		void Start() {
			log.Add("Start " + Frame());
		}

		void Update() {
			log.Add("Update " + Frame());
		}
	}

	public class Spawner : MonoBehaviour {
		public Recorder spawned;

		void Update() {
			if (spawned == null)
				spawned = new GameObject("r").AddComponent<Recorder>();
		}
	}

	[Fact]
	public void CoroutineResumesAfterWaitForSecondsAndNestedCoroutine() {
		Engine.Reset();
		Waiter w = new GameObject("w").AddComponent<Waiter>();
		w.StartCoroutine(w.Outer());
		Engine.Run(0.3f);
		Assert.Equal(new List<int> { 5, 10 }, w.marks);
	}

	[Fact]
	public void InstantiateKeepsChildOrderRemapsReferencesAndRunsTheConstructor() {
		Engine.Reset();
		GameObject root = new GameObject("Root");
		foreach (string n in new[] { "C", "A", "B" })
			new GameObject(n).transform.parent = root.transform;
		Holder h = root.AddComponent<Holder>();
		h.target = root.transform.GetChild(1).gameObject;
		h.list.Add(root.transform.GetChild(2));
		h.value = 5;
		Engine.MakePrefab(root);
		int before = Holder.built;

		GameObject copy = UnityEngine.Object.Instantiate(root);
		Holder hc = copy.GetComponent<Holder>();
		Assert.Equal(before + 1, Holder.built);
		Assert.Equal("Root(Clone)", copy.name);
		Assert.Equal("C", copy.transform.GetChild(0).name);
		Assert.Equal("A", copy.transform.GetChild(1).name);
		Assert.Equal("B", copy.transform.GetChild(2).name);
		Assert.True(hc.target == copy.transform.GetChild(1).gameObject);
		Assert.True(hc.list[0] == copy.transform.GetChild(2));
		Assert.Equal(5, hc.value);
	}

	[Fact]
	public void DestroyedObjectIsNullOnlyAfterTheFrameEnds() {
		Engine.Reset();
		GameObject go = new GameObject("x");
		UnityEngine.Object.Destroy(go);
		Assert.False(go == null);
		Engine.Step();
		Assert.True(go == null);
	}

	[Fact]
	public void PlayerPrefsSurviveAReloadOfTheirFile() {
		Engine.Reset();
		string file = Path.GetTempFileName();
		string old = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", file);
		try {
			Engine.ReloadPrefs();
			PlayerPrefs.SetInt("slot_0_gold", 42);
			PlayerPrefs.SetString("save", "{\"a\":\"x\ty\"}\n");
			Engine.ReloadPrefs();
			Assert.Equal(42, PlayerPrefs.GetInt("slot_0_gold", 0));
			Assert.Equal("{\"a\":\"x\ty\"}\n", PlayerPrefs.GetString("save", ""));
		} finally {
			Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", old);
			Engine.ReloadPrefs();
			File.Delete(file);
		}
	}

	[Fact]
	public void SendMessageReachesAPrivateMethodWithAConvertedNumber() {
		Engine.Reset();
		GameObject go = new GameObject("x");
		Receiver r = go.AddComponent<Receiver>();
		go.SendMessage("OnValue", 3f, SendMessageOptions.DontRequireReceiver);
		Assert.Equal(3, r.got);
	}

	[Fact]
	public void StartRunsOnTheFrameAfterCreationBeforeTheFirstUpdate() {
		Engine.Reset();
		Spawner s = new GameObject("s").AddComponent<Spawner>();
		Engine.Step();
		Engine.Step();
		Engine.Step();
		Assert.Equal(new List<string> { "Start 2", "Update 2", "Update 3" }, s.spawned.log);
	}
}

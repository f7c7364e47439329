// Plain stand-in for part of UnityEngine, written for this project: Application (deferred level
// loads through the builders the host registers, Quit as a flag, a device platform) and Time.
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		WindowsEditor = 7,
		Android = 11
	}

	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static string streamingAssetsPath {
			get { return System.IO.Path.Combine(System.AppContext.BaseDirectory, "StreamingAssets"); }
		}

		// Takes effect at the end of the frame; the code after the call still runs.
		public static void LoadLevel(string name)
		{
			Engine.RequestLevel(name, null);
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.RequestLevel(name, op);
			return op;
		}

		// Never ends the process: the host sees Engine.QuitRequested and stops its loop.
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			Engine.QuitRequested = true;
		}

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL " + url);
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1f;
	}
}

using UnityEngine;

/// <summary>
/// A scripted dialogue on a tile, a person, an enemy or a map. EventControl plays the chat lines
/// (localisation keys) with their portraits, then the after-chat once the battle, if any, is won.
/// The action names are MapControl coroutines; an empty name does nothing.
/// </summary>
public class EventContent : MonoBehaviour {
	public Texture2D[] _chat_icons = new Texture2D[0];
	public string[] _chat_chars = new string[0];
	public string[] _chat_contents = new string[0];
	// Run at the end of the chat, with _chatover_action_param as its argument.
	public string _chatover_action = string.Empty;
	public string _chatover_action_param = string.Empty;
	// Set active at the end of the chat.
	public GameObject[] _chat_show = new GameObject[0];

	// Also continue to the after-chat when the battle is lost.
	public bool _loss_also_enable;
	// Run when the battle is over (won, or lost with _loss_also_enable).
	public string _after_win_action = string.Empty;

	public Texture2D[] _after_chat_icons = new Texture2D[0];
	public string[] _after_chat_chars = new string[0];
	public string[] _after_chat_contents = new string[0];
	// At the end of the after-chat: a tip, people removed, objects shown, an action run.
	public string _after_notify = string.Empty;
	public GameObject[] _after_destroy = new GameObject[0];
	public GameObject[] _after_show = new GameObject[0];
	public string _after_action = string.Empty;

	public EventContent() {
	}

	/// <summary>
	/// Called when the after-chat is over. The plain content stays as it is.
	/// </summary>
	public virtual void RefreshState() {
	}
}

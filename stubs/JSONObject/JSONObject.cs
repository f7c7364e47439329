// Stand-in for the JSONObject library, written for this project from the game's callers (not the library's
// code). Parsing and printing are handed on to System.Text.Json. Numbers are kept as double; n and f read
// them as float. Text that is empty or not JSON gives an object with no fields.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject {
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	Type type = Type.NULL;
	List<string> keys = new List<string>();
	List<JSONObject> list = new List<JSONObject>();
	double num;
	bool isFloat;
	public string str;
	public bool b;

	public JSONObject() {
	}

	public JSONObject(Type t) {
		type = t;
	}

	public JSONObject(string text) {
		if (string.IsNullOrWhiteSpace(text)) {
			return;
		}
		try {
			using (JsonDocument doc = JsonDocument.Parse(text)) {
				Read(doc.RootElement);
			}
		} catch (JsonException) {
			type = Type.NULL;
			keys.Clear();
			list.Clear();
		}
	}

	void Read(JsonElement e) {
		switch (e.ValueKind) {
		case JsonValueKind.Object:
			type = Type.OBJECT;
			foreach (JsonProperty p in e.EnumerateObject()) {
				JSONObject child = new JSONObject();
				child.Read(p.Value);
				keys.Add(p.Name);
				list.Add(child);
			}
			break;
		case JsonValueKind.Array:
			type = Type.ARRAY;
			foreach (JsonElement item in e.EnumerateArray()) {
				JSONObject child = new JSONObject();
				child.Read(item);
				list.Add(child);
			}
			break;
		case JsonValueKind.String:
			type = Type.STRING;
			str = e.GetString();
			break;
		case JsonValueKind.Number:
			type = Type.NUMBER;
			num = e.GetDouble();
			break;
		case JsonValueKind.True:
		case JsonValueKind.False:
			type = Type.BOOL;
			b = e.GetBoolean();
			break;
		default:
			type = Type.NULL;
			break;
		}
	}

	public float n {
		get { return (float)num; }
	}

	public float f {
		get { return (float)num; }
	}

	public int Count {
		get { return list.Count; }
	}

	public JSONObject this[int index] {
		get { return index >= 0 && index < list.Count ? list[index] : null; }
	}

	public JSONObject this[string key] {
		get { return GetField(key); }
	}

	/// <summary>
	/// Only a NULL object turns into an array here, and a null child is still added; the JSONObject
	/// library turns an object of any other type into an array too, and skips a null child.
	/// </summary>
	public void Add(JSONObject obj) {
		if (type == Type.NULL) {
			type = Type.ARRAY;
		}
		list.Add(obj);
	}

	/// <summary>
	/// Only a NULL object turns into an object here, so a field added to an array gets a key that
	/// is out of step with the list, and a null child is still added. The JSONObject library turns
	/// an array into an object by giving its items their indices as keys, and skips a null child.
	/// </summary>
	public void AddField(string key, JSONObject obj) {
		if (type == Type.NULL) {
			type = Type.OBJECT;
		}
		keys.Add(key);
		list.Add(obj);
	}

	public void AddField(string key, int value) {
		JSONObject v = new JSONObject(Type.NUMBER);
		v.num = value;
		AddField(key, v);
	}

	public void AddField(string key, float value) {
		JSONObject v = new JSONObject(Type.NUMBER);
		v.num = value;
		v.isFloat = true;
		AddField(key, v);
	}

	public void AddField(string key, string value) {
		JSONObject v = new JSONObject(Type.STRING);
		v.str = value;
		AddField(key, v);
	}

	public void AddField(string key, bool value) {
		JSONObject v = new JSONObject(Type.BOOL);
		v.b = value;
		AddField(key, v);
	}

	public JSONObject GetField(string key) {
		if (type == Type.OBJECT) {
			int i = keys.IndexOf(key);
			if (i >= 0) {
				return list[i];
			}
		}
		return null;
	}

	public bool HasField(string key) {
		return GetField(key) != null;
	}

	public override string ToString() {
		JsonWriterOptions options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		using (MemoryStream stream = new MemoryStream()) {
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options)) {
				Write(writer);
			}
			return Encoding.UTF8.GetString(stream.ToArray());
		}
	}

	void Write(Utf8JsonWriter w) {
		switch (type) {
		case Type.OBJECT:
			w.WriteStartObject();
			for (int i = 0; i < list.Count; i++) {
				w.WritePropertyName(keys[i]);
				WriteChild(w, list[i]);
			}
			w.WriteEndObject();
			break;
		case Type.ARRAY:
			w.WriteStartArray();
			foreach (JSONObject item in list) {
				WriteChild(w, item);
			}
			w.WriteEndArray();
			break;
		case Type.STRING:
			if (str == null) {
				w.WriteNullValue();
			} else {
				w.WriteStringValue(str);
			}
			break;
		case Type.NUMBER:
			if (isFloat) {
				w.WriteNumberValue((float)num);
			} else {
				w.WriteNumberValue(num);
			}
			break;
		case Type.BOOL:
			w.WriteBooleanValue(b);
			break;
		default:
			w.WriteNullValue();
			break;
		}
	}

	static void WriteChild(Utf8JsonWriter w, JSONObject child) {
		if (child == null) {
			w.WriteNullValue();
		} else {
			child.Write(w);
		}
	}
}

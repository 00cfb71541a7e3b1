/*
 * Converts hot-key settings to and from JSON. The JSON is an object that maps each action name to
 * an array of key names, followed by the mouse button name if there is one. Writing emits keys
 * first and the button last. Reading walks the tokens until the closing brace and fills
 * existingValue, or a new instance of objectType. Each entry is replaced by name as soon as its
 * array closes.
 */
using Newtonsoft.Json;

using BRARIVIA.Docking.Behaviors.Keys;
using BRARIVIA.Platform.Settings.HotKeys;

using InputKey = System.Windows.Input.Key;
using HotKeyEntry = System.Collections.Generic.KeyValuePair<string, BRARIVIA.Docking.Behaviors.Keys.HotKeyData>;

sealed class HotKeysConverter : JsonConverter {

  public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer) {

    HotKeysManagerSettingsBase? settings = value as HotKeysManagerSettingsBase;
    // Values of any other type write nothing at all.
    if (settings is null) {
      return;
    }
    writer.WriteStartObject();

    foreach (HotKeyEntry i in settings.Keys) {
      writer.WritePropertyName(i.Key);
      writer.WriteStartArray();
      HotKeyData data = i.Value;
      // Null Keys are written as an empty array.
      InputKey[] array = data.Keys ?? Array.Empty<InputKey>();
      foreach (InputKey k in array) {
        writer.WriteValue(k.ToString());
      }
      HotKeyMouseButtons? mb = data.MouseButton;
      // The button goes last, which the reader relies on to tell a dual name apart from a key.
      if (mb is not null) {
        writer.WriteValue(mb.ToString());
      }
      writer.WriteEndArray();
    }

    writer.WriteEndObject();
  }

  public override object? ReadJson(JsonReader reader, Type objectType,
                                   object? existingValue, JsonSerializer serializer) {

    HotKeysManagerSettingsBase? result = existingValue as HotKeysManagerSettingsBase;
    // Reuses the caller's settings object when one is given; otherwise objectType needs a
    // parameterless constructor.
    HotKeysManagerSettingsBase settings = result ??= (HotKeysManagerSettingsBase)Activator.CreateInstance(objectType)!;
    string? propertyName = null;
    LinkedList<InputKey>? keyList = null;
    HotKeyMouseButtons? mButton = null;
    bool mButtonAlsoKey = false;
    // The loop expects the reader to start on the opening StartObject and leaves it on the
    // matching EndObject.
    while (reader.TokenType != JsonToken.EndObject) {
      reader.Read();
      switch (reader.TokenType) {
      case JsonToken.PropertyName:
        propertyName = reader.Value?.ToString();
        break;
      case JsonToken.StartArray:
        keyList = new LinkedList<InputKey>();
        mButtonAlsoKey = false;
        break;
      case JsonToken.EndArray:
        // An array stores an entry only when a property name came before it.
        if (!string.IsNullOrWhiteSpace(propertyName) && (keyList is not null)) {
          // A dual name at the end was also added as a key. Removing that last key leaves it
          // counted only as the button.
          if (mButtonAlsoKey && (mButton is not null)) {
            keyList.RemoveLast();
          }
          // An existing entry with the same name is overwritten, so the last one wins.
          settings.Keys[propertyName] = new HotKeyData() { Keys = keyList.ToArray(), MouseButton = mButton };
          // State is reset so the next property starts empty.
          keyList = null;
          mButton = null;
          mButtonAlsoKey = false;
          propertyName = null;
        }
        break;
      // Each string is tried as both a key and a mouse button; a name valid in both enums counts as
      // the mouse button only when it is the last one in the array. Unknown names are dropped.
      case JsonToken.String:
        if (keyList is not null) {
          string strVal = reader.Value?.ToString() ?? string.Empty;
          bool isKey = Enum.TryParse(strVal, out InputKey key);
          if (isKey) {
            keyList.AddLast(key);
          }
          if (Enum.TryParse(strVal, out HotKeyMouseButtons mBtn)) {
            mButton = mBtn;
            mButtonAlsoKey = isKey;
          } else if (isKey) {
            if (mButtonAlsoKey) {
              mButton = null;
            }
            mButtonAlsoKey = false;
          }
        }
        break;
      default:
        break;
      }
    }

    return result;
  }

  public override bool CanConvert(Type objectType) {

    // Also accepts types derived from the settings base.
    return typeof(HotKeysManagerSettingsBase).IsAssignableFrom(objectType);
  }
}

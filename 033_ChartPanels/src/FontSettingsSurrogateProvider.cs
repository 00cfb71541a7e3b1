/*
 * Converts FontSetting objects to a private data-contract shape and back, so they can be
 * serialized as a family name, a float size, combined FontStyle flags and a unit. GetSurrogateType
 * tells the serializer to use that shape in place of FontSetting, and all three methods pass any
 * other type or object through unchanged.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using BRARIVIA.Rendering.Settings;

public sealed class FontSettingsSurrogateProvider : ISerializationSurrogateProvider
{
	/// <inheritdoc/>
	public object GetObjectToSerialize(object obj, Type targetType)
	{
		if (obj is FontSetting fontSetting)
		{
			// The four booleans are folded into one flags value, e.g. Bold and Underline become
			// Bold | Underline.
			var style = FontStyle.Regular;
			if (fontSetting.Bold) style |= FontStyle.Bold;
			if (fontSetting.Italic) style |= FontStyle.Italic;
			if (fontSetting.Strikeout) style |= FontStyle.Strikeout;
			if (fontSetting.Underline) style |= FontStyle.Underline;
			// Unit is always written as Point, and it is not read back on deserialization.
			return new FontSettingSurrogated
			{
				Name = fontSetting.FontFamily,
				Size = fontSetting.Size,
				Style = style,
				Unit = (int)GraphicsUnit.Point
			};
		}
		return obj;
	}

	/// <inheritdoc/>
	public Type GetSurrogateType(Type type)
	{
		if (type == typeof(FontSetting))
			return typeof(FontSettingSurrogated);
		return type;
	}

	/// <inheritdoc/>
	public object GetDeserializedObject(object obj, Type targetType)
	{
		// Size is truncated by the int cast, so 10.75 comes back as 10; each style flag is tested
		// on its own bit.
		if (targetType == typeof(FontSetting)
			&& obj is FontSettingSurrogated fontSetting)
			return new FontSetting
			{
				FontFamily = fontSetting.Name,
				Size = (int)fontSetting.Size,
				Bold = (fontSetting.Style & FontStyle.Bold) == FontStyle.Bold,
				Italic = (fontSetting.Style & FontStyle.Italic) == FontStyle.Italic,
				Strikeout = (fontSetting.Style & FontStyle.Strikeout) == FontStyle.Strikeout,
				Underline = (fontSetting.Style & FontStyle.Underline) == FontStyle.Underline
			};
		return obj;
	}

	[DataContract]
	private sealed class FontSettingSurrogated
	{
		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public float Size { get; set; }

		[DataMember]
		public FontStyle Style { get; set; }

		[DataMember]
		public int Unit { get; set; }
	}
}

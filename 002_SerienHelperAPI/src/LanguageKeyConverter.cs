/*
 * JSON converter that stores a Language as its two-letter code, both as a value and as a
 * dictionary key. When reading, every code type is tried. Unknown codes become null as values but
 * throw as keys.
 */
using SerienHelper.API.LanguageHandling;
using System;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

public class LanguageKeyConverter : JsonConverter<Language>
{
    public override Language? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        return Language.GetLanguage(reader.GetString(), Language.ELanguageCodeType.All);
    }

    public override void Write(Utf8JsonWriter writer, Language value, JsonSerializerOptions options)
    {
        writer.WriteStringValue(value.TwoLetterCode);
    }

    public override Language ReadAsPropertyName(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        string? langKey = reader.GetString();
        // Dictionary keys cannot be null, so an unknown key throws instead of returning null.
        return Language.GetLanguage(langKey, Language.ELanguageCodeType.All) ?? throw new InvalidOperationException("Language " + langKey + " not found!");
    }

    public override void WriteAsPropertyName(Utf8JsonWriter writer, Language value, JsonSerializerOptions options)
    {
        writer.WritePropertyName(value.TwoLetterCode);
    }
}

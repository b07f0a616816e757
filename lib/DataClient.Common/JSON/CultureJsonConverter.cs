using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace caltevia.empower.DataClient.Common.JSON;

/// <summary>
/// Writes a culture as its name (e.g. "de-DE") and reads it back from that name.
/// </summary>
public class CultureJsonConverter : JsonConverter<CultureInfo>
{
    public override CultureInfo Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        => CultureInfo.GetCultureInfo(reader.GetString());

    public override void Write(Utf8JsonWriter writer, CultureInfo value, JsonSerializerOptions options)
        => writer.WriteStringValue(value.Name);
}

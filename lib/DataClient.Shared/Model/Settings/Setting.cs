namespace Caltevia.Empower.DataClient.Shared.Model.Settings;

/// <summary>
/// One named setting; its value is kept as text.
/// </summary>
public class Setting
{
    public string Name { get; set; }

    public string Value { get; set; }
}

using System.Windows;
using System.Windows.Media;

namespace caltevia.empower.UI.Common.Branding;

/// <summary>
/// Writes branding colours into the application resources, where the views pick them up as
/// dynamic resources.
/// </summary>
public static class BrandingResource
{
    /// <summary>
    /// Stores the colour under the key; a key ending in "Brush" gets a frozen SolidColorBrush of it.
    /// With overwrite false an existing resource is kept. Does nothing without a running application.
    /// </summary>
    public static void Set(string key, Color color, bool overwrite)
    {
        var resources = Application.Current?.Resources;
        if (resources == null || (!overwrite && resources.Contains(key)))
        {
            return;
        }

        if (key.EndsWith("Brush", StringComparison.Ordinal))
        {
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            resources[key] = brush;
        }
        else
        {
            resources[key] = color;
        }
    }
}

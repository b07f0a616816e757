using System.Windows;
using System.Windows.Controls;

namespace Caltevia.Empower.DataClient.Sync.Controls;

/// <summary>
///     ContentControl with icon presenting the file type
/// </summary>
public class TypeControl : ContentControl
{
    /// <summary>
    ///     Enum type to display
    /// </summary>
    public static readonly DependencyProperty TypeProperty = DependencyProperty.Register(
        "Type",
        typeof(string),
        typeof(TypeControl),
        new FrameworkPropertyMetadata());

    /// <summary>
    ///     Show name of type or an icon (Default)
    /// </summary>
    public static readonly DependencyProperty ReturnTextProperty = DependencyProperty.Register(
        "ReturnText",
        typeof(bool),
        typeof(TypeControl),
        new FrameworkPropertyMetadata());

    /// <summary>
    ///     Show / Hide the folder icon specialy for favorites
    /// </summary>
    public static readonly DependencyProperty HideFolderProperty = DependencyProperty.Register(
        "HideFolder",
        typeof(bool),
        typeof(TypeControl),
        new FrameworkPropertyMetadata());

    /// <summary>
    /// Is search active
    /// </summary>
    public static readonly DependencyProperty IsSearchActiveProperty = DependencyProperty.Register("IsSearchActive", typeof(bool), typeof(TypeControl), new FrameworkPropertyMetadata(false));

    /// <summary>
    ///     Represents the slide of powerpoint document
    /// </summary>
    public static readonly DependencyProperty IsSlideOfPresentationProperty =
        DependencyProperty.Register("IsSlideOfPresentation", typeof(bool), typeof(TypeControl),
            new FrameworkPropertyMetadata(false));

    /// <summary>
    /// Check if entry is favorite entry or not
    /// </summary>
    public static readonly DependencyProperty IsFavoriteEntryProperty = DependencyProperty.Register("IsFavoriteEntry", typeof(bool), typeof(TypeControl), new PropertyMetadata(false));

    /// <summary>
    /// Points the default style key at this type so WPF looks up the TypeControl template from
    /// theme resources instead of ContentControl's.
    /// </summary>
    static TypeControl()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(TypeControl),
            new FrameworkPropertyMetadata(typeof(TypeControl)));
    }

    /// <summary>
    /// Check if entry is favorite entry or not
    /// </summary>
    public bool IsFavoriteEntry
    {
        get => (bool)GetValue(IsFavoriteEntryProperty);
        set => SetValue(IsFavoriteEntryProperty, value);
    }

    /// <summary>
    ///     Enum type to display
    /// </summary>
    public string Type
    {
        // Type is a string, not an enum, despite the description; callers must pass the text the
        // template expects.
        get => (string)GetValue(TypeProperty);
        set => SetValue(TypeProperty, value);
    }

    /// <summary>
    ///     Show name of type or an icon (Default)
    /// </summary>
    public bool ReturnText
    {
        // Defaults to false, so an icon is shown unless text is requested.
        get => (bool)GetValue(ReturnTextProperty);
        set => SetValue(ReturnTextProperty, value);
    }
    
    /// <summary>
    ///     Show / Hide the folder icon specialy for favorites
    /// </summary>
    public bool HideFolder
    {
        // Defaults to false, so the folder icon shows unless hidden.
        get => (bool)GetValue(HideFolderProperty);
        set => SetValue(HideFolderProperty, value);
    }

    /// <summary>
    /// Specifies if the control is in search mode.
    /// </summary>
    public bool IsSearchActive
    {
        get => (bool)GetValue(IsSearchActiveProperty);
        set => SetValue(IsSearchActiveProperty, value);
    }

    /// <summary>
    /// Specifies if the control is in presentation mode
    /// </summary>
    public bool IsSlideOfPresentation
    {
        get => (bool)GetValue(IsSlideOfPresentationProperty);
        set => SetValue(IsSlideOfPresentationProperty, value);
    }
}

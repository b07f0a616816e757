namespace Caltevia.Empower.DataClient.Sync.Properties {
    /// <summary>
    /// Applied at assembly level; AllowMultiple lets one assembly carry several of these, e.g. one
    /// per page name.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1019:DefineAccessorsForAttributeArguments", Justification="i.e. used by generated templates")]
    [System.AttributeUsage(System.AttributeTargets.Assembly, AllowMultiple=true)]
    public sealed class RazorPageBaseTypeAttribute : System.Attribute {
        
        public RazorPageBaseTypeAttribute([NotNull] string baseType) {
            this.BaseType = baseType;
        }

        /// <summary>
        /// Use this overload to tie a base type to one named page; the other overload leaves
        /// PageName null.
        /// </summary>
        public RazorPageBaseTypeAttribute([NotNull] string baseType, string pageName) {
            this.BaseType = baseType;
            this.PageName = pageName;
        }

        /// <summary>
        /// The annotation only informs analysis tools; neither constructor checks for null.
        /// </summary>
        [NotNull]
        public string BaseType { get; private set; }

        /// <summary>
        /// Null when the attribute was built with the one-argument constructor.
        /// </summary>
        [CanBeNull]
        public string PageName { get; private set; }
    }

    /// <summary>
    /// Indicates that the attributed method is a Razor helper method shared between
    /// multiple pages.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1813:AvoidUnsealedAttributes", Justification="i.e. used by generated templates")]
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public sealed class RazorHelperCommonAttribute : System.Attribute {
        
        /// <summary>
        /// Initializes a new instance of the RazorHelperCommonAttribute class the Razor Helper targeting
        /// all types.
        /// </summary>
        public RazorHelperCommonAttribute() {
        }
    }

    /// <summary>
    /// Allowed on properties only.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1813:AvoidUnsealedAttributes", Justification="i.e. used by generated templates")]
    [System.AttributeUsage(System.AttributeTargets.Property)]
    public sealed class RazorLayoutAttribute : System.Attribute {
        
        /// <summary>
        /// Initializes a new instance of the RazorLayoutAttribute class.
        /// </summary>
        public RazorLayoutAttribute() {
        }
    }

    /// <summary>
    /// Allowed on methods only; marks the method that writes literal text.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1813:AvoidUnsealedAttributes", Justification="i.e. used by generated templates")]
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public sealed class RazorWriteLiteralMethodAttribute : System.Attribute {
        
        /// <summary>
        /// Initializes a new instance of the RazorWriteLiteralMethodAttribute class.
        /// </summary>
        public RazorWriteLiteralMethodAttribute() {
        }
    }

    /// <summary>
    /// Allowed on methods only; marks the general write method, unlike the literal-writing one.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1813:AvoidUnsealedAttributes", Justification="i.e. used by generated templates")]
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public sealed class RazorWriteMethodAttribute : System.Attribute {
        
        /// <summary>
        /// Initializes a new instance of the RazorWriteMethodAttribute class.
        /// </summary>
        public RazorWriteMethodAttribute() {
        }
    }

    /// <summary>
    /// Allowed on parameters only.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1813:AvoidUnsealedAttributes", Justification="i.e. used by generated templates")]
    [System.AttributeUsage(System.AttributeTargets.Parameter)]
    public sealed class RazorWriteMethodParameterAttribute : System.Attribute {
        
        /// <summary>
        /// Initializes a new instance of the RazorWriteMethodParameterAttribute class.
        /// </summary>
        public RazorWriteMethodParameterAttribute() {
        }
    }
}

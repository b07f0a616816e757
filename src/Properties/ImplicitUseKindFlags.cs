using System;
using System.Diagnostics.CodeAnalysis;

namespace Caltevia.Empower.DataClient.Sync.Properties;

/// <summary>
///     Specify what is considered to be used implicitly when marked with
///     <see cref="JetBrains.Annotations.MeansImplicitUseAttribute" /> or <see cref="JetBrains.Annotations.UsedImplicitlyAttribute" />
/// </summary>
[Flags]
public enum ImplicitUseKindFlags
{
    /// <summary>Default mode, treated just as usage.</summary>
    Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

    /// <summary>Means symbol (function or type) is accessed (method is invoked, value of field is read and etc).</summary>
    Access = 1,

    /// <summary>Means symbol (type) is assigned to (field, variable, etc).</summary>
    Assign = 2,

    /// <summary>Means symbol (type) is instantiated with fixed constructor signature (all parameters is optional).</summary>
    InstantiatedWithFixedConstructorSignature = 4,

    /// <summary>Means symbol (type) is instantiated with unknown constructor signature (required parameters values are unknown).</summary>
    InstantiatedNoFixedConstructorSignature = 8
}

using System;

namespace WebApiDemoClient.Annotations
{
    /// <summary>
    /// Specify what is considered to be used implicitly when marked
    /// with <see cref="ImplicitUseKindFlags.Access"/> or <see cref="ImplicitUseTargetFlags.Members"/>.
    /// </summary>
    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>Only entity marked with attribute considered used.</summary>
        Access = 1,
        /// <summary>Indicates implicit assignment to a member.</summary>
        Assign = 2,
        /// <summary>
        /// Indicates implicit instantiation of a type with fixed constructor signature.
        /// That means any unused constructor parameters won't be reported as such.
        /// </summary>
        InstantiatedWithFixedConstructorSignature = 4,
        /// <summary>Indicates implicit instantiation of a type.</summary>
        InstantiatedNoFixedConstructorSignature = 8,
        /// <summary>
        /// Default is 1 | 2 | 4 = 7: access, assignment and fixed-signature instantiation.
        /// InstantiatedNoFixedConstructorSignature (8) is not included and must be added explicitly
        /// when needed.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
    }
}

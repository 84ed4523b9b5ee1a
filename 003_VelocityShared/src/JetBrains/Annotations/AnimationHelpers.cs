using System;

namespace JetBrains.Annotations
{
    /// <summary>
    /// Default is 7, the union of Access, Assign and InstantiatedWithFixedConstructorSignature.
    /// </summary>
    [Flags]
    public enum ImplicitUseKindFlags
    {
        Default = 7,
        Access = 1,
        Assign = 2,
        InstantiatedWithFixedConstructorSignature = 4,
        InstantiatedNoFixedConstructorSignature = 8
    }

    [Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// Default and Itself share the value 1; WithMembers is Itself plus Members.
        /// </summary>
        Default = 1,
        Itself = 1,
        Members = 2,
        WithMembers = 3
    }
}

namespace PlistCS
{
    public enum plistType { Auto, Binary, Xml }
}

using System;

// ReSharper disable InheritdocFrameworkDocConsistencyIssue
// ReSharper disable UnusedTypeParameter

namespace TouchCast.Annotations
{
    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Combines the values 1, 2 and 4 into 7.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        /// <summary>Only entity marked with attribute considered used</summary>
        Access = 1,
        /// <summary>Indicates implicit assignment to a member</summary>
        Assign = 2,
        /// <summary>
        /// Indicates implicit instantiation of a type with fixed constructor signature.
        /// That means any unused constructor parameters won't be reported as such.
        /// </summary>
        InstantiatedWithFixedConstructorSignature = 4,
        /// <summary>Indicates implicit instantiation of a type</summary>
        InstantiatedNoFixedConstructorSignature = 8
    }

    /// <summary>
    /// Specify what is considered to be used implicitly when marked
    /// </summary>
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// Refers to the member declared after it; enum members may reference each other in any
        /// order.
        /// </summary>
        Default = Itself,
        Itself = 1,
        /// <summary>Members of entity marked with attribute are considered used</summary>
        Members = 2,
        /// <summary> Entity marked with attribute and all its members considered used </summary>
        WithMembers = Itself | Members
    }

    /// <summary>
    /// Values follow declaration order, 0 through 3, so reordering the members changes their
    /// numbers.
    /// </summary>
    public enum AssertionConditionType
    {
        IS_TRUE,
        IS_FALSE,
        IS_NULL,
        IS_NOT_NULL
    }

    /// <summary>
    /// Indicates collection content gets modified in some way when passed to the particular collection type
    /// </summary>
    [Flags]
    public enum CollectionAccessType
    {
        /// <summary>
        /// No modifications
        /// </summary>
        None = 0,
        /// <summary>
        /// Object is examined
        /// </summary>
        Read = 1,
        /// <summary>
        /// Some existing content is either modified or deleted
        /// </summary>
        ModifyExistingContent = 2,
        /// <summary>
        /// New content added
        /// </summary>
        UpdatedContent = ModifyExistingContent | 4
    }
}

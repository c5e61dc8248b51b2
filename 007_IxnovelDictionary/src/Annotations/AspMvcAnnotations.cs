using System;


namespace Ixnovel.Dictionary.Annotations
{
    /// <summary>
    /// Applies to parameters and properties only; it carries no members, so its presence alone is
    /// the signal.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property)]
    public sealed class AspMvcActionSelectorAttribute : Attribute
    {
    }

    /// <summary>
    /// ASP.NET MVC attribute. Indicates that the marked parameter is, or contains, a section name. This will enable any code-completion features, navigation directly to the section, and validation for the target method or property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter, Inherited = true)]
    public sealed class RazorSectionAttribute : Attribute
    {
    }
}

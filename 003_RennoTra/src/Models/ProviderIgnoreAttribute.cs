/*
 * Marker attribute allowed only on properties; here it is placed on Id, GroupId and GroupCode.
 */
namespace RennoTra.Models
{
    using System;

    [AttributeUsage(AttributeTargets.Property)]
    public class ProviderIgnoreAttribute : Attribute
    {
    }
}

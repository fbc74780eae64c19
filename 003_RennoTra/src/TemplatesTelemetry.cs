/*
 * COM-visible holder for an object type name and version, both freely settable strings.
 */
using System;
using System.Runtime.InteropServices;
using RennoTra.Helpers;

namespace RennoTra
{
    [Guid("35C9D6F8-4373-4EE3-A984-0EECFD20BB9A")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class TemplatesTelemetry: ITemplatesTelemetry
    {
        public string ObjectTypeName { get; set; }
        public string ObjectTypeVersion { get; set; }
    }
}

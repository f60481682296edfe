/*
 * Wraps a typed value behind IVPReportConfigurationDataContent, exposing it as object and
 * reporting the TypeCode of its runtime type, e.g. Int32 for a boxed int.
 */
using System;

namespace Pelnolia.VPSystem.VPObjects.VPDocument
{
    public class VPReportConfigurationDataContent<T> : IVPReportConfigurationDataContent
    {
        public VPReportConfigurationDataContent(T content)
        {
            Content = content;
        }

        public TypeCode ContentType
        {
            get { return Type.GetTypeCode(Content.GetType()); }
        }

        object IVPReportConfigurationDataContent.Content
        {
            get { return Content; }
        }

        private T Content { get; }
    }
}

using System;

namespace Foundation.Enumerations
{
    /// <summary>
    /// Names the error code a member reports through the JSON interface.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class JsonApiAttribute : Attribute
    {
        public JsonApiAttribute(JsonErrorCode errorCode)
        {
            ErrorCode = errorCode;
        }

        public JsonErrorCode ErrorCode { get; private set; }
    }
}

using System;

namespace Extensions
{
    public static class UuidHelper
    {
        /// <summary>
        /// A new Guid as base64 without the "==" padding, 22 characters.
        /// </summary>
        public static string GenerateBase64Uuid()
        {
            return Convert.ToBase64String(Guid.NewGuid().ToByteArray()).Substring(0, 22);
        }
    }
}

/*
 * Holds a BSON ObjectId, rejecting a null array or one whose length is not exactly 12 bytes.
 */
using Newtonsoft.Json.Utilities;
using System;

namespace Newtonsoft.Json.Bson
{
    public class BsonObjectId
    {
        public BsonObjectId(byte[] value)
        {
            ValidationUtils.ArgumentNotNull(value, "value");

            if (value.Length != 12)
            {
                throw new Exception("An ObjectId must be 12 bytes");
            }

            // The caller's array is kept by reference.
            Value = value;
        }

        public byte[] Value { get; private set; }
    }
}

using System.Diagnostics;
using ProtoBuf;

namespace System.IO;
    public static class ProtoSerializer
    {
        [DebuggerStepThrough]
        public static byte[] Serialize<T>(T record) where T: class
        {
            return record switch {
                    null => null,
                    _ => Serial(record)
                };
            
            static byte[] Serial(T record)
            {
                using var stream = new MemoryStream();
                Serializer.Serialize(stream, record);
                return stream.ToArray();
            }
        }

        [DebuggerStepThrough]
        public static T Deserialize<T>(byte[] data) where T: class
        {
            return data switch {
                    null => null,
                    _ => Deserial(data)
                };
            
            static T Deserial(byte[] data)
            {
                using var stream = new MemoryStream(data);
                return Serializer.Deserialize<T>(stream);
            }
        }
    }

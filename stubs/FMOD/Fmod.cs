// Stand-in for the FMOD low-level API (namespace FMOD): GUID, RESULT and the 3D attribute types.
using System;

namespace FMOD
{
    /// <summary>
    /// Only four of FMOD's result codes exist here, and only OK keeps its FMOD number (0); the real
    /// enum has many more codes.
    /// </summary>
    public enum RESULT
    {
        OK,
        ERR_EVENT_NOTFOUND,
        ERR_INVALID_HANDLE,
        ERR_INVALID_PARAM
    }

    public struct VECTOR
    {
        public float x;
        public float y;
        public float z;
    }

    public struct ATTRIBUTES_3D
    {
        public VECTOR position;
        public VECTOR velocity;
        public VECTOR forward;
        public VECTOR up;
    }

    [Serializable]
    public struct GUID : IEquatable<GUID>
    {
        public int Data1;
        public int Data2;
        public int Data3;
        public int Data4;

        public GUID(Guid guid)
        {
            byte[] b = guid.ToByteArray();
            Data1 = BitConverter.ToInt32(b, 0);
            Data2 = BitConverter.ToInt32(b, 4);
            Data3 = BitConverter.ToInt32(b, 8);
            Data4 = BitConverter.ToInt32(b, 12);
        }

        public bool IsNull => Data1 == 0 && Data2 == 0 && Data3 == 0 && Data4 == 0;

        public static bool TryParse(string s, out GUID guid)
        {
            Guid g;
            bool ok = Guid.TryParse(s, out g);
            guid = ok ? new GUID(g) : default;
            return ok;
        }

        public Guid ToGuid()
        {
            byte[] b = new byte[16];
            BitConverter.GetBytes(Data1).CopyTo(b, 0);
            BitConverter.GetBytes(Data2).CopyTo(b, 4);
            BitConverter.GetBytes(Data3).CopyTo(b, 8);
            BitConverter.GetBytes(Data4).CopyTo(b, 12);
            return new Guid(b);
        }

        public bool Equals(GUID other)
        {
            return Data1 == other.Data1 && Data2 == other.Data2 && Data3 == other.Data3 && Data4 == other.Data4;
        }

        public override bool Equals(object obj)
        {
            return obj is GUID other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Data1, Data2, Data3, Data4);
        }

        public static bool operator ==(GUID a, GUID b) => a.Equals(b);
        public static bool operator !=(GUID a, GUID b) => !a.Equals(b);

        public override string ToString()
        {
            return ToGuid().ToString("B");
        }
    }
}

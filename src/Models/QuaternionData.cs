using System;
using UnityEngine;

namespace Models
{
    /// <summary>
    /// A rotation in a form the save formatter can write: four plain floats, no engine type. The
    /// default (all zero) is read back as no rotation.
    /// </summary>
    [Serializable]
    public struct QuaternionData
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public QuaternionData(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public Quaternion ToQuaternion()
        {
            if (x == 0 && y == 0 && z == 0 && w == 0)
            {
                return Quaternion.identity;
            }
            return new Quaternion(x, y, z, w);
        }
    }

}

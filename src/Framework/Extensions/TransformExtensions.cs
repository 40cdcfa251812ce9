using UnityEngine;

namespace Framework.Extensions
{
    public static class TransformExtensions
    {
        /// <summary>
        /// The unit vector the transform's z rotation points along: 0 degrees is right, 90 is up.
        /// </summary>
        public static Vector3 GetDirectionFromRotation(this Transform transform)
        {
            float angle = transform.eulerAngles.z * Mathf.Deg2Rad;
            return new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f);
        }
    }
}

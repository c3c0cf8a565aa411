using System;
using UnityEngine;

public static class QuaternionExtensions
{
    /// <summary>
    /// The rotation as pitch (about X), yaw (about Y) and roll (about Z) in degrees. Pitch and yaw
    /// cover -180 to 180, so a full turn about one axis reads as one continuous angle; roll is -90 to
    /// 90.
    /// </summary>
    public static Vector3 GetPitchYawRollDeg(this Quaternion q)
    {
        // Pitch from where the local up axis points, yaw from the local forward axis, roll from the
        // local right axis's height.
        float pitch = (float)Math.Atan2(2f * (q.y * q.z + q.w * q.x), 1f - 2f * (q.x * q.x + q.z * q.z));
        float yaw = (float)Math.Atan2(2f * (q.x * q.z + q.w * q.y), 1f - 2f * (q.x * q.x + q.y * q.y));
        float roll = (float)Math.Asin(Mathf.Clamp(2f * (q.x * q.y + q.w * q.z), -1f, 1f));
        return new Vector3(pitch, yaw, roll) * Mathf.Rad2Deg;
    }
}

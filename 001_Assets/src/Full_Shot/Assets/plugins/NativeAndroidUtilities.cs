/*
 * Maps a fixed set of permission enum members to the string names Android uses for them, and
 * converts raw integer codes back to that enum with a fallback for codes it does not define. The
 * callback classes derive from Unity's AndroidJavaProxy, so Java code can hold one as an
 * implementation of a Java interface and call back into C#. Each callback subclass wraps one C#
 * delegate, either with no argument or with a string from the Java side, and forwards the call to
 * it when it is set.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace CyleBex.NativeUtilities
{
    public class AndroidPermissions
    {
        /// <summary>
        /// Lookup table from enum member to Android permission string, and the only source
        /// get_permission(AndroidDangerousPermissions) reads from; any member not listed here,
        /// UNKNOWN_PERMISSION included, has no entry.
        /// </summary>
        public static readonly Dictionary<AndroidDangerousPermissions, string> DANGEROUS_PERMISSIONS = new Dictionary<AndroidDangerousPermissions, string>()
        {
            {AndroidDangerousPermissions.READ_CALENDAR,"android.permission.READ_CALENDAR"},
            {AndroidDangerousPermissions.WRITE_CALENDAR,"android.permission.WRITE_CALENDAR"},
            {AndroidDangerousPermissions.CAMERA,"android.permission.CAMERA"},

            {AndroidDangerousPermissions.READ_CONTACTS,"android.permission.READ_CONTACTS"},
            {AndroidDangerousPermissions.WRITE_CONTACTS,"android.permission.WRITE_CONTACTS"},
            {AndroidDangerousPermissions.GET_ACCOUNTS,"android.permission.GET_ACCOUNTS"},

            {AndroidDangerousPermissions.ACCESS_FINE_LOCATION,"android.permission.ACCESS_FINE_LOCATION"},
            {AndroidDangerousPermissions.ACCESS_COARSE_LOCATION,"android.permission.ACCESS_COARSE_LOCATION"},

            {AndroidDangerousPermissions.RECORD_AUDIO,"android.permission.RECORD_AUDIO"},

            {AndroidDangerousPermissions.READ_PHONE_STATE, "android.permission.READ_PHONE_STATE"},
			{AndroidDangerousPermissions.CALL_PHONE, "android.permission.CALL_PHONE"},
			{AndroidDangerousPermissions.READ_CALL_LOG, "android.permission.READ_CALL_LOG"},
			{AndroidDangerousPermissions.WRITE_CALL_LOG, "android.permission.WRITE_CALL_LOG"},
            {AndroidDangerousPermissions.ADD_VOICEMAIL, "android.permission.ADD_VOICEMAIL"},
			{AndroidDangerousPermissions.USE_SIP, "android.permission.USE_SIP"},
            {AndroidDangerousPermissions.PROCESS_OUTGOING_CALLS, "android.permission.PROCESS_OUTGOING_CALLS"},

            {AndroidDangerousPermissions.BODY_SENSORS,"android.permission.BODY_SENSORS"},

            {AndroidDangerousPermissions.SEND_SMS,"android.permission.SEND_SMS"},
			{AndroidDangerousPermissions.RECEIVE_SMS,"android.permission.RECEIVE_SMS"},
			{AndroidDangerousPermissions.READ_SMS,"android.permission.READ_SMS"},
			{AndroidDangerousPermissions.RECEIVE_WAP_PUSH,"android.permission.RECEIVE_WAP_PUSH"},
            {AndroidDangerousPermissions.RECEIVE_MMS,"android.permission.RECEIVE_MMS"},

            {AndroidDangerousPermissions.READ_EXTERNAL_STORAGE,"android.permission.READ_EXTERNAL_STORAGE"},
            {AndroidDangerousPermissions.WRITE_EXTERNAL_STORAGE,"android.permission.WRITE_EXTERNAL_STORAGE"}
        };

        /// <summary>
        /// Turns an integer code into the enum only when the code matches a declared member, so an
        /// undeclared code such as -1 returns UNKNOWN_PERMISSION instead of an unnamed enum value.
        /// </summary>
        public static AndroidDangerousPermissions get_permission(int permission_code)
        {
            if (!Enum.IsDefined(typeof(AndroidDangerousPermissions), permission_code))
            {
                return AndroidDangerousPermissions.UNKNOWN_PERMISSION;
            }

            return (AndroidDangerousPermissions)permission_code;
        }

        /// <summary>
        /// Returns the Android string for a permission in the table; for a member with no entry it
        /// returns the enum name "UNKNOWN_PERMISSION" as text, so the result is not always a real
        /// Android permission string.
        /// </summary>
        public static string get_permission(AndroidDangerousPermissions permission)
        {
            string val;
            if (!DANGEROUS_PERMISSIONS.TryGetValue(permission, out val))
            {
                return AndroidDangerousPermissions.UNKNOWN_PERMISSION.ToString();
            }

            return val;
        }
    }

    /// <summary>
    /// Binds every callback to the Java interface named in the base constructor; AndroidJavaProxy
    /// routes Java calls to C# methods with the same name, so the subclasses' invoke methods must
    /// keep that name. The constructor is protected, so only subclasses can be created.
    /// </summary>
    public class AndroidPluginCallback : AndroidJavaProxy
    {
        protected AndroidPluginCallback()
            : base("com.dalratec.nativeutilities.IAndroidPluginCallback")
        {

        }
    }

    public class AndroidActionCallback : AndroidPluginCallback
    {
        /// <summary>
        /// Delegate to run when Java calls invoke(); it may be null.
        /// </summary>
        private Action m_callback;
        public AndroidActionCallback(Action callback)
        {
            m_callback = callback;
        }

        /// <summary>
        /// Called from the Java side; when no delegate was given it does nothing.
        /// </summary>
        public void invoke()
        {
            if (m_callback != null)
            { m_callback(); }
        }
    }

    public class AndroidActionStringCallback : AndroidPluginCallback
    {
        private Action<string> m_callback;
        public AndroidActionStringCallback(Action<string> callback)
        {
            m_callback = callback;
        }

        /// <summary>
        /// Same as the no-argument callback, but passes along the string that Java sent.
        /// </summary>
        public void invoke(string val)
        {
            if (m_callback != null)
            { m_callback(val); }
        }
    }
}

/*
 * Lists Android runtime permissions classed as dangerous, numbered consecutively from zero, with a
 * negative sentinel for unrecognized ones.
 */
namespace CyleBex.NativeUtilities
{
    public enum AndroidDangerousPermissions
    {
        /// <summary>
        /// Sentinel sits outside the zero-based range, so it never collides with a real permission.
        /// </summary>
        UNKNOWN_PERMISSION = -1,
        READ_CALENDAR = 0,
        /// <summary>
        /// Later members take implicit consecutive values, so inserting or reordering entries
        /// renumbers everything after.
        /// </summary>
        WRITE_CALENDAR,
        CAMERA,
        READ_CONTACTS,
        WRITE_CONTACTS,
        GET_ACCOUNTS,
        ACCESS_FINE_LOCATION,
        ACCESS_COARSE_LOCATION,
        RECORD_AUDIO,
        READ_PHONE_STATE,
        CALL_PHONE,
        READ_CALL_LOG,
        WRITE_CALL_LOG,
        ADD_VOICEMAIL,
        USE_SIP,
        PROCESS_OUTGOING_CALLS,
        BODY_SENSORS,
        SEND_SMS,
        RECEIVE_SMS,
        READ_SMS,
        RECEIVE_WAP_PUSH,
        RECEIVE_MMS,
        READ_EXTERNAL_STORAGE,
        WRITE_EXTERNAL_STORAGE,
    }
}

/*
 * Turns numeric connection error codes into named errors and a display message. Codes that fit in
 * an int are reduced to their low 16 bits and looked up in ConnectError. Larger values are looked
 * up whole in MSConnectError, whose members all exceed int.MaxValue. GetErrorMessage pairs the
 * name, or a generic unknown-error text, with the code it used.
 */
namespace App
{
    using System;

    public static class ConnectErrors
    {
        public enum ConnectError
        {
            /// <summary>
            /// Numbering starts at 1, so the following members run from 2 to 27, and 0 has no name.
            /// </summary>
            ERRCONNECT_PRE_CONNECT_FAILED = 1,
            ERRCONNECT_CONNECT_UNDEFINED,
            ERRCONNECT_POST_CONNECT_FAILED,
            ERRCONNECT_DNS_ERROR,
            ERRCONNECT_DNS_NAME_NOT_FOUND,
            ERRCONNECT_CONNECT_FAILED,
            ERRCONNECT_MCS_CONNECT_INITIAL_ERROR,
            ERRCONNECT_TLS_CONNECT_FAILED,
            ERRCONNECT_AUTHENTICATION_FAILED,
            ERRCONNECT_INSUFFICIENT_PRIVILEGES,
            ERRCONNECT_CONNECT_CANCELLED,
            ERRCONNECT_SECURITY_NEGO_CONNECT_FAILED,
            ERRCONNECT_CONNECT_TRANSPORT_FAILED,
            ERRCONNECT_PASSWORD_EXPIRED,
            ERRCONNECT_PASSWORD_CERTAINLY_EXPIRED,
            ERRCONNECT_CLIENT_REVOKED,
            ERRCONNECT_KDC_UNREACHABLE,
            ERRCONNECT_ACCOUNT_DISABLED,
            ERRCONNECT_PASSWORD_MUST_CHANGE,
            ERRCONNECT_LOGON_FAILURE,
            ERRCONNECT_WRONG_PASSWORD,
            ERRCONNECT_ACCESS_DENIED,
            ERRCONNECT_ACCOUNT_RESTRICTION,
            ERRCONNECT_ACCOUNT_LOCKED_OUT,
            ERRCONNECT_ACCOUNT_EXPIRED,
            ERRCONNECT_LOGON_TYPE_NOT_GRANTED,
            ERRCONNECT_NO_OR_MISSING_CREDENTIALS
        }
        public static ConnectError ToConnectError(long errorCode)
        {
            // Values above int.MaxValue saturate instead of wrapping, and int.MaxValue itself is
            // not a defined member.
            if (errorCode > int.MaxValue)
            {
                return (ConnectError)int.MaxValue;
            }

            return ToConnectError((int)errorCode);
        }

        public static ConnectError ToConnectError(int errorCode)
        {
            // For example, 0x00020009 keeps its low word 9, which is
            // ERRCONNECT_AUTHENTICATION_FAILED.
            return (ConnectError)GetLowWord(errorCode);
        }

        public enum MSConnectError : long
        {
	        STATUS_NO_LOGON_SERVERS = 0xC000005E,
	        STATUS_ACCESS_DENIED = 0xC0000022,
	        STATUS_NO_SUCH_USER = 0xC0000064,
	        STATUS_NO_TRUST_LSA_SECRET = 0xC000018A,
	        STATUS_LOGON_FAILURE = 0xC000006D,
	        STATUS_INSUFFICIENT_RESOURCES = 0xC000009A,
	        RPC_NT_CALL_CANCELLED = 0xC0020050,
	        STATUS_NO_MEMORY = 0xC0000017,
	        STATUS_ACCOUNT_RESTRICTION = 0xC000006E,
	        STATUS_PASSWORD_RESTRICTION = 0xC000006C,
	        STATUS_INVALID_WORKSTATION = 0xC0000070,
	        STATUS_WRONG_PASSWORD = 0xC000006A,
	        STATUS_ACCOUNT_EXPIRED = 0xC0000193,
	        STATUS_NETLOGON_NOT_STARTED = 0xC0000192,
	        STATUS_PASSWORD_EXPIRED = 0xC0000071,
	        STATUS_INVALID_LOGON_HOURS = 0xC000006F,
	        STATUS_ACCOUNT_LOCKED_OUT = 0xC0000234,
	        STATUS_ACCOUNT_DISABLED = 0xC0000072,
	        STATUS_INVALID_SERVER_STATE = 0xC00000DC,
	        STATUS_PASSWORD_MUST_CHANGE = 0xC0000224,
        }

        public static string GetErrorMessage(long errorCode)
        {
            var text = Messages.UnknownError;
            if (errorCode <= int.MaxValue)
            {
                // The masked value replaces errorCode, so the message shows the reduced code. For
                // example, -1 becomes 65535, which is undefined, so the text stays as the
                // unknown-error message.
                var connectError = (int)GetLowWord((int)errorCode);
                errorCode = connectError;
                if (Enum.IsDefined(typeof(ConnectError), connectError))
                {
                    text = ((ConnectError)connectError).ToString();
                }
            }
            else if (Enum.IsDefined(typeof(MSConnectError), errorCode))
            {
                text = ((MSConnectError)errorCode).ToString();
            }

            return string.Format(StringTable.DecodeString(954091), text, errorCode.ToString(StringTable.DecodeString(954114)));
        }

        private static int GetLowWord(int errorCode)
        {
            // The mask always yields a value from 0 to 65535, even for negative input.
            return errorCode & 0xFFFF;
        }
    }
}

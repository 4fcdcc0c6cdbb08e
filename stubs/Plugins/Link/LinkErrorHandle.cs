// Stand-in for the Link SDK's result codes (the sign-in and billing library): the codes its callbacks
// answer with, named as the library names them, and the mapping from the native side's code names.
using System;

public static class LinkErrorHandle
{
    public enum ResultCode
    {
        SUCCESS,
        ERROR_NETWORK,
        ERROR_SERVER,
        ERROR_DISK,
        CANCELED,
        ERROR_INVALID_RESPONSE,
        UNAVAILABLE_CLIENT_SETTING,
        UNAVAILABLE_SERVER_SETTING,
        AVAILABLE,
        UNAVAILABLE_CHILD_WITHOUT_PARENT,
        REGISTERED,
        ERROR_NOT_FOUND,
        ERROR_PURCHASE_INCORRECT,
        ERROR_NO_NEED_TO_RESTORE,
        ERROR_BIRTHDATE_NOT_REGISTERED,
        ERROR_FETCH_ITEM_FAILED,
        ERROR_UNKNOWN,
        RESTORE_FINISHED,
        ERROR_NO_LINK_AUTH_TOKEN,
        OK,
    }

    /// <summary>The code of a name the native side reports; a name it does not know is ERROR_UNKNOWN.</summary>
    public static ResultCode getResultCode(string name)
    {
        ResultCode code;
        return Enum.TryParse(name, out code) ? code : ResultCode.ERROR_UNKNOWN;
    }
}
